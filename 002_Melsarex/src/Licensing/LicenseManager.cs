using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

using Melsarex;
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
}
