using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace Melsarex
{
    /// <summary>
    /// The user's settings, kept as XML in the local application data folder (MelsaRex/Particitoo).
    /// </summary>
    public class ParticitooProperties
    {
        private const string FILENAME = "Particitoo.xml";

        public bool AutoStartWizard { get; set; }
        public int ServerFlags { get; set; }
        /// <summary>
        /// Tenths of the normal cursor size.
        /// </summary>
        public int PointerSize { get; set; }
        /// <summary>
        /// The host's cursor colour as an ARGB value.
        /// </summary>
        public int UserColor { get; set; }
        public string UserLabel { get; set; }
        public bool MinimizeTray { get; set; }

        public ParticitooProperties()
        {
            AutoStartWizard = true;
            ServerFlags = TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR | TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT;
            PointerSize = 10;
            UserColor = Color.Black.ToArgb();
            UserLabel = "";
        }

        public bool UseLabel
        {
            get { return (ServerFlags & TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT) != 0; }
        }

        public bool UseColor
        {
            get { return (ServerFlags & TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR) != 0; }
        }

        private static string FilePath
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                path = Path.Combine(path, "MelsaRex");
                path = Path.Combine(path, "Particitoo");
                return Path.Combine(path, FILENAME);
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var writer = new StreamWriter(FilePath))
                new XmlSerializer(typeof(ParticitooProperties)).Serialize(writer, this);
        }

        /// <summary>
        /// The saved settings, or the defaults when none were saved.
        /// </summary>
        public static ParticitooProperties Load()
        {
            if (!File.Exists(FilePath))
                return new ParticitooProperties();
            using (var reader = new StreamReader(FilePath))
                return (ParticitooProperties)new XmlSerializer(typeof(ParticitooProperties)).Deserialize(reader);
        }
    }
}
