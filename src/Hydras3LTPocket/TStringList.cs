using System;
using System.Collections;
using System.IO;


namespace Hydras3LTPocket
{
	/// <summary>
	/// A list of config lines
	/// </summary>
	public class TStringList : ArrayList
	{
		public TStringList()
		{
		}

		/// <summary>
		/// Get the value to a named config
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string Values(string name)
		{
			// Returns the text after the first "name=" line. A missing name and an empty value
			// both give an empty string. The "=" in the prefix keeps "A" from matching "AB=".
			string s;
			string result = "";
			IEnumerator enumerator = this.GetEnumerator();
			while (enumerator.MoveNext())
			{
				s = enumerator.Current.ToString();
				if (s.StartsWith(name + "="))
				{
					result = s.Substring(name.Length + 1);
					break;
				}
			}
			return result;
		}

        /// <summary>
        /// Set the value of a named config
        /// </summary>
        /// <param name="name"></param>
        /// <param name="v"></param>
		public void SetValue(string name, string v)
		{
            // Replaces the first matching line, otherwise appends.
            string s;
            bool RecordExisted = false;
            for (int i = 0; i < this.Count; i++)
			{
                s = this[i].ToString();
				if (s.StartsWith(name + "="))
				{
					this[i] = name + "=" + v;
					RecordExisted = true;
					break;
				}
			}
            if (!RecordExisted)
			{
				this.Add(name + "=" + v);
			}
		}

		/// <summary>
		/// Load a configuration file
		/// </summary>
		/// <param name="filename"></param>
		public void LoadFromFile(string filename)
		{
			// Appends to the current lines without clearing. A missing file changes nothing.
			if (File.Exists(filename))
			{
                string s;
				using (StreamReader sr=new StreamReader(filename))
				{
					while ((s=sr.ReadLine())!=null)
					{
						this.Add(s);
					}
				}
			}			
		}

		/// <summary>
		/// Save a configuration string list in a file
		/// </summary>
		/// <param name="filename"></param>
		public void SaveToFile(string filename)
		{
			// Overwrites any existing file.
			using (StreamWriter sw=new StreamWriter(filename,false))
			{
				for (int i=0; i<this.Count; i++)
				{
					sw.WriteLine(Strings(i));
				}
			}
		}

		public string Strings(int index)
		{
			return this[index].ToString();
		}

		/// <summary>
		/// Returns the index of a given string s
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public int IndexOf(string s)
		{
			// Compares whole lines exactly.
			int result=-1;

			for (int i=0; i<Count; i++)
			{
				if (Strings(i)==s)
				{
					result=i;
					break;
				}
			}
			return result;
		}


		/// <summary>
		/// Contains the string in one-line with line-breaks
		/// </summary>
		public string Text
		{
			get 
			{
				string s = "";
				string sep;
				int i;
				// Every line, including the last, ends with CR LF.
				sep=Convert.ToChar(13).ToString()+Convert.ToChar(10).ToString();
				for (i=0; i<Count; i++)
				{
					s = s+Strings(i)+sep;
				}
				return s;
			}
						 
			 
			set	
			{
				string s;
				string val=value;
				string sep;
				int next;
				Clear();
				sep=Convert.ToChar(13).ToString()+Convert.ToChar(10).ToString();
				// Splits only on CR LF. A trailing CR LF adds no empty line, so "a\r\nb\r\n" gives
				// two lines.
				next = val.IndexOf(sep);
				while (next>=0)
				{
					s=val.Substring(0,next);
					Add(s);
					val=val.Remove(0,next+2);
					next = val.IndexOf(sep);
				}

				if ((val!=null) && (val.Length>0))
				{
					Add(val);
				}

			}
		}

	}
}
