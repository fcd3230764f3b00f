namespace Hydras3LTPocket
{
    using System;
    using System.IO;
    using System.Resources;
    using System.Text;
    using Microsoft.Win32;

    /// <summary>
    /// Program-wide options and the string table. Options and the licence key live under
    /// HKEY_CURRENT_USER\Software\Hydras3LTPocket; the texts come from the embedded Strings.resx.
    /// </summary>
    public class TGlobalOptions
    {
        private const string RegistryPath = "Software\\Hydras3LTPocket";
        private static ResourceManager Strings = new ResourceManager("Hydras3LTPocket.Strings", typeof(TGlobalOptions).Assembly);
        // The sonde's texts use the DOS code page 850 (0xF8 = °, 0xE6 = µ), one byte per character.
        private static Encoding SondeEncoding = Encoding.GetEncoding(850);

        public int COM_Nr = 1;
        public string appPath;
        public bool demoMode;
        public bool keyOK;
        public bool licenseAccepted;
        public string keyStr = "";
        public int HL_year_digits = 4;          // 2 or 4
        public int HL_date_separator = 0;       // 0 system, 1 none, 2 slash, 3 dot
        public int HL_date_order = 0;           // 0 system, 1 Y-M-D, 2 D-M-Y, 3 M-D-Y
        public int HL_dec_sep = 0;              // 0 regional, 1 point, 2 comma
        public int preferred_depth_unit = 0;    // 0 all, else 1..3 (see IsPreferredDepthUnit)
        public int preferred_temp_unit = 0;     // 0 all, else handle 1..3
        public int preferred_battery_unit = 0;  // 0 all, 1 volts (21/22), 2 percent (51/52)
        public int log_file_format = 1;         // 1 TXT, 2 CSV

        public TGlobalOptions()
        {
            appPath = Path.GetDirectoryName(typeof(TGlobalOptions).Assembly.Location);
            RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath);
            if (key == null)
            {
                return;
            }
            COM_Nr = (int)key.GetValue("COM_Nr", COM_Nr);
            HL_year_digits = (int)key.GetValue("HL_year_digits", HL_year_digits);
            HL_date_separator = (int)key.GetValue("HL_date_separator", HL_date_separator);
            HL_date_order = (int)key.GetValue("HL_date_order", HL_date_order);
            HL_dec_sep = (int)key.GetValue("HL_dec_sep", HL_dec_sep);
            preferred_depth_unit = (int)key.GetValue("preferred_depth_unit", preferred_depth_unit);
            preferred_temp_unit = (int)key.GetValue("preferred_temp_unit", preferred_temp_unit);
            preferred_battery_unit = (int)key.GetValue("preferred_battery_unit", preferred_battery_unit);
            log_file_format = (int)key.GetValue("log_file_format", log_file_format);
            key.Close();
        }

        /// <summary>
        /// Stores the options edited in TOptionsForm.
        /// </summary>
        public void WriteOptionsToRegistry()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath);
            key.SetValue("COM_Nr", COM_Nr);
            key.SetValue("HL_year_digits", HL_year_digits);
            key.SetValue("HL_date_separator", HL_date_separator);
            key.SetValue("HL_date_order", HL_date_order);
            key.SetValue("HL_dec_sep", HL_dec_sep);
            key.SetValue("preferred_depth_unit", preferred_depth_unit);
            key.SetValue("preferred_temp_unit", preferred_temp_unit);
            key.SetValue("preferred_battery_unit", preferred_battery_unit);
            key.SetValue("log_file_format", log_file_format);
            key.Close();
        }

        public void WritePathToRegistry()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath);
            key.SetValue("Path", appPath);
            key.Close();
        }

        public void ReadKeyFromRegistry()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath);
            keyStr = (key == null) ? "" : (string)key.GetValue("Key", "");
            if (key != null)
            {
                key.Close();
            }
        }

        /// <summary>
        /// Stores an accepted key where ReadKeyFromRegistry finds it.
        /// </summary>
        public void WriteKeyToRegistry()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath);
            key.SetValue("Key", keyStr);
            key.Close();
        }

        /// <summary>
        /// Text of the string table entry; %1 and %2 in it are replaced by arg1 and arg2.
        /// </summary>
        public string GetResString(string name, string arg1, string arg2)
        {
            return TranslateText(name).Replace("%1", arg1).Replace("%2", arg2);
        }

        /// <summary>
        /// Looks a text up in the string table and gives it back unchanged where there is none.
        /// </summary>
        public string TranslateText(string s)
        {
            string Result = Strings.GetString(s);
            return (Result == null) ? s : Result;
        }

        public string EightBitToUnicode(string s)
        {
            byte[] b = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                b[i] = (byte)s[i];
            }
            return SondeEncoding.GetString(b);
        }

        public string UnicodeToEightBit(string s)
        {
            byte[] b = SondeEncoding.GetBytes(s);
            char[] c = new char[b.Length];
            for (int i = 0; i < b.Length; i++)
            {
                c[i] = (char)b[i];
            }
            return new string(c);
        }
    }
}
