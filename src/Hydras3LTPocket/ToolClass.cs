using System;
using System.IO;

namespace Hydras3LTPocket
{

    public delegate void DisplayStatusCallback(string s, byte percent);
	
    /// <summary>
    /// Useful functions
    /// </summary>
	public class ToolClass
	{
		public static TSelvenorSonde sonde;

		public ToolClass()
		{}

		/// <summary>
		/// Returns the selvenor error symbol
		/// </summary>
		/// <param name="attr"></param>
		/// <returns></returns>
		public static string GetSelvenorErrorSymbol(ushort attr)
		{
			ushort mask;
			string result = "";

			// Bits 4 to 6 select the symbol, and 0x00 or 0x70 give an empty string.
			// AllValuesAreValid rejects the same codes.
			mask=0x70;
			if ((attr & mask)==0x10)
			{
				result="N/A";
			}

			if ((attr & mask)==0x20)
			{
				result="#";
			}

			if ((attr & mask)==0x30)
			{
				result="?";
			}

			if ((attr & mask)==0x40)
			{
				result="*";
			}

			if ((attr & mask)==0x50)
			{
                result = "~";
			}

			if ((attr & mask)==0x60)
			{
				result="@";
			}

			return result;

		}

        /// <summary>
        /// Gets the elapsed seconds between 1.1.1970 and the given date time
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static int DateTimeToUnixTime(DateTime dt)
		{
            // DateTime.Kind is ignored. The offset is rounded to whole seconds and must fit in an
            // int.
            return (int)Math.Round((dt - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
		}

		/// <summary>
		/// Converts elapsed seconds between 1.1.1970 and the given date time
		/// </summary>
		/// <param name="ut"></param>
		/// <returns></returns>
		public static DateTime UnixTimeToDateTime(int ut)
		{
            return new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(ut);
		}

		/// <summary>
		/// Extracts a content between < tagname > and < /tagname >
		/// </summary>
		/// <param name="tag_name"></param>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string ExtractTag(string tag_name, string s)
		{
			int startpos, endpos, valpos;
			string result="";

			// Only the first opening and first closing tag are used. For tag "v" in "<v>12</v>",
			// the value starts at 3 and ends at 5, giving "12".
			string st="<"+tag_name+">";
			startpos=s.IndexOf(st);
			if (startpos<0)
			{
				return result;
			}
			
			// determine value position
			valpos=startpos+tag_name.Length+2;

			st="</"+tag_name+">";
			endpos=s.IndexOf(st);

			if(endpos<0)
			{
				return result;
			}
			
			// extract value content			
			result = s.Substring(valpos,endpos-valpos);

			return result;
		}


		/// <summary>
		/// Extracts a content between < tagname > and < /tagname > and deletes the string afterwards
		/// </summary>
		/// <param name="tag_name"></param>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string ExtractAndRemoveTag(string tag_name, ref string s)
		{
			int startpos, endpos,valpos;
			string result = "";

			// The removed span is name+2 for the open tag, then the value, then name+3 for the
			// close tag. "<v>12</v>" removes 9 characters, and s is updated through ref.
			string st = "<" + tag_name + ">";
			startpos = s.IndexOf(st);
			if (startpos < 0)
			{
				return result;
			}

			// determine value position
			valpos=startpos+tag_name.Length+2;

			st = "</" + tag_name + ">";
			endpos = s.IndexOf(st);

			if (endpos < 0)
			{
				return result;
			}

			// extract value content			
			result = s.Substring(valpos, endpos - valpos);

			// remove the total tag from the record
			s=s.Remove(startpos,result.Length+tag_name.Length+2+tag_name.Length+3);

			return result;
		}

        public static void StrToTime(string s, ref int hour, ref int minute, ref int second)
        {
            // Fixed positions hh?mm?ss with any separator, so "13:05:09" gives 13, 5, 9. Shorter
            // input throws.
            hour = int.Parse(s.Substring(0, 2));
            minute = int.Parse(s.Substring(3, 2));
            second = int.Parse(s.Substring(6, 2));
        }

		/// <summary>
		/// Converts the decimal separator according to the current culture
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
        public static string ConvertSeparator(string s)
		{
			string result = s;

			// Every comma or dot becomes the culture's separator, so the input must carry no group
			// separators. A culture using neither leaves the string unchanged.
			if (System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0] == '.')
			{
				result = result.Replace(",",".");
			}
			else if (System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0] == ',')
			{
				result = result.Replace(".",",");
			}

			return result;
		}

		/// <summary>
		/// Removes a zero byte
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string RemoveZeroByte(string s)
		{
			int nul_pos;

			// Truncates at the first NUL, so "ab\0cd" gives "ab".
			nul_pos = s.IndexOf('\0');
			if (nul_pos > -1)
			{
				return s.Substring(0, nul_pos);
			}
			return s;
		}

		/// <summary>
		/// converts an oem standard string to a fill up latin character string (mu instead of n , kOhm instead of keê)
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string OEMToChar(string s)
		{
			string result = s;
            // Only exact whole-string matches are converted. Other unit strings pass unchanged.
            if (s == "øC")
			{
				result="°C";
			}
			else if (s=="øF")
			{
				result="°F";
			}
			else if (s=="øK")
			{
				result="°K";
			}
			else if (s=="æS/cm")
			{
				result="µS/cm";
			}
			else if (s=="æg")
			{
				result="µg";
			}
			else if (s=="kê-cm")
			{
				result="kÛ-cm";
			}
			else if (s=="æg/l")
			{
				result="µg/l";
			}
			else if (s=="æmols-1m-2")
			{
				result="µmols-1m-2";
			}

			return result;
		}

		public static string OEMToCharOld(string s)
		{
			string result = "";
            int i;

			result="";
			for(i=0;i<s.Length;i++)
			{
				// Characters above 255 make Convert.ToByte throw.
				byte b =Convert.ToByte(s[i]);
				switch (b)
				{
					case 230: result=result + Convert.ToChar(181);   // µ
						break;
					case 234: result=result + Convert.ToChar(219);   // Û
						break;
					case 248: result=result + Convert.ToChar(176);  // °
						break;
					default: result=result + s[i];
						break;
				}
			}
			return result;
		}

		public static int GetDecimalPlaces(string DataFormat)
		{
			string d;
			TSondeValue sval = new TSondeValue();

			// Formats zero with the data format and counts digits after the first comma, or else
			// the first dot. "0.000" gives 3.
			sval.AsDouble=0.0;
			d=sval.SondeValToStr(DataFormat).Trim();
			
			int sep=d.IndexOf(',');
			
			if (sep<0)
			{
				sep=d.IndexOf('.');
			}
			if (sep>-1)
			{
				return d.Length-sep-1;
			}
			return 0;
		}

        /// <summary>
        /// Returns a format string for the given data format
        /// </summary>
        /// <param name="DataFormat"></param>
        /// <returns></returns>
        public static string GetFormatString(string DataFormat)
        {
            string fmt = "0000000000";
            // At most 10 decimals. 3 gives "0.000", and 0 gives "0.".
            return "0."+fmt.Substring(0,ToolClass.GetDecimalPlaces(DataFormat));
        }
    
        /// <summary>
        /// Returns the application path
        /// </summary>
        /// <returns></returns>
        public static string GetAppPath()
        {
            // Directory of the executing assembly's CodeBase.
            return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
        }
    
    }
}
