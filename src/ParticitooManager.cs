using System;
using System.Windows.Forms;

using Melsarex.Common;
using Melsarex.Licensing;

namespace Melsarex
{
    /// <summary>
    /// Runs the program: the licence, the host window, the switch to the participant window, and
    /// the message loop until Stop.
    /// </summary>
    public class ParticitooManager
    {
        private LicenseManager m_license;
        private ServerForm m_serverForm;
        private ClientForm m_clientForm;
        private ApplicationContext m_context;
        private bool m_licenseValid = false;

        public ParticitooManager()
        {
            m_license = new LicenseManager(ServerForm.ApplicationName);
            m_license.LicenseEvent += m_license_LicenseEvent;
        }

        public LicenseManager License
        {
            get { return m_license; }
        }

        /// <summary>
        /// Creates the host window, which checks the licence, and runs the message loop while it
        /// is valid. An invalid licence has shown the validity dialog: no window, the start ends.
        /// </summary>
        public void Start()
        {
            m_serverForm = new ServerForm(this);
            if (!m_licenseValid) return;

            m_context = new ApplicationContext();
            m_serverForm.Show();
            Application.Run(m_context);
        }

        /// <summary>
        /// Disconnects the streams, removes the hooks and ends the message loop.
        /// </summary>
        public void Stop()
        {
            ElriLin.Instance.DisconnectAllUserStreams();
            ClientController.Instance.Finalise();
            if (m_context != null)
            {
                m_context.ExitThread();
            }
        }

        /// <summary>
        /// The client-mode menu item: the host window gives way to the participant window.
        /// </summary>
        public void ShowClientWindow()
        {
            m_serverForm.Hide();
            ClientController.Instance.SubscribeEvents();
            if (m_clientForm == null)
            {
                m_clientForm = new ClientForm(this);
            }
            m_clientForm.Show();
        }

        /// <summary>
        /// The participant window's way back to the host window.
        /// </summary>
        public void ShowServerWindow()
        {
            ClientController.Instance.UnSubscribeEvents();
            m_clientForm.Hide();
            m_serverForm.Show();
        }

        private void m_license_LicenseEvent(object sender, LicenseEventArgs e)
        {
            m_licenseValid = e.IsValid;
        }
    }
}
