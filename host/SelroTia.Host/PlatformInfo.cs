/*
 * Reports the host platform as always Android, a SelroTia folder under local application data
 * (each FilePath read creates it if missing), and the UI culture's two-letter language code.
 */
using System;
using System.Globalization;
using System.IO;
using SelroTia.Enum;

namespace SelroTia.Host
{
    public class PlatformInfo : IPlatformInfo
    {
        public SelroTia.Enum.OperatingSystem OS
        {
            get { return SelroTia.Enum.OperatingSystem.Android; }
        }

        public string FilePath
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelroTia");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public string Language
        {
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }
    }
}
