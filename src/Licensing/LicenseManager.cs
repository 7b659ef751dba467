using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

using Melsarex;
using Melsarex.Common;
using Melsarex.Teamshare;
using Melsarex.Properties;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace Melsarex.Licensing
{
    #region enums
    /// <summary>
    /// Ways to proceed with licensing: enter a key, run a trial, or continue with limited
    /// functionality.
    /// </summary>
    public enum LicenseActions { ENTER_LICENSE, TRIAL, LIMITEDFUNCTIONALITY };
    #endregion
    

    public delegate void LicenseEventHandler(object sender, LicenseEventArgs e);

    public class LicenseEventArgs : EventArgs
    {
        public LicenseEventArgs(bool isValid)
        {
            IsValid = isValid;
        }

        public bool IsValid { get; private set; }
    }

    /// <summary>
    /// Reads the licence the user was given (LicenseGenerator's text, one line) from LICENSE_FILE
    /// in the program's settings folder and tells through LicenseEvent whether it is valid: a
    /// licence of this product whose ENDDATE lies ahead.
    /// </summary>
    public class LicenseManager
    {
        public const string LICENSE_FILE = "license.txt";

        private string m_productCode;
        private string m_licensePath;
        private Dictionary<string, string> m_properties;

        public event LicenseEventHandler LicenseEvent;

        public LicenseManager(string productCode)
            : this(productCode, Path.Combine(LicenseFolder, LICENSE_FILE))
        {
        }

        public LicenseManager(string productCode, string licensePath)
        {
            m_productCode = productCode;
            m_licensePath = licensePath;
        }

        /// <summary>
        /// The program's settings folder: LocalApplicationData/MelsaRex/Particitoo.
        /// </summary>
        public static string LicenseFolder
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(Path.Combine(path, "MelsaRex"), "Particitoo");
            }
        }

        public void CheckValid()
        {
            m_properties = null;
            try
            {
                string text = File.ReadAllText(m_licensePath).Trim();
                // The same key LicenseGenerator.GenerateLicense encrypts with for this product.
                string plain = new Encryptor(m_productCode + LicenseGenerator.Code).Dec(text);

                Dictionary<string, string> fields = new Dictionary<string, string>();
                foreach (string pair in plain.Split(';'))
                {
                    int i = pair.IndexOf('=');
                    if (i > 0)
                    {
                        fields[pair.Substring(0, i)] = pair.Substring(i + 1);
                    }
                }
                // ENDDATE holds DateTime ticks.
                if (new DateTime(long.Parse(fields["ENDDATE"])) > DateTime.Now)
                {
                    m_properties = fields;
                }
            }
            catch (Exception)
            {
                /* no file, no licence text, another product's licence or no ENDDATE: invalid */
            }

            var h = LicenseEvent;
            if (h != null) h(this, new LicenseEventArgs(m_properties != null));
        }

        /// <summary>
        /// A field of the valid licence read by CheckValid, null otherwise.
        /// </summary>
        public string GetProperty(string name)
        {
            string value;
            if (m_properties != null && m_properties.TryGetValue(name, out value))
            {
                return value;
            }
            return null;
        }
    }
}
