/*
 * Shows a rich-text ready message when the page loads and starts the session through the server
 * controller when its button is clicked. Both that button and Finish copy the "show this wizard"
 * checkbox into the properties and save them, and the button then calls DoFinish.
 */
using System;
using System.Windows.Forms;
using System.IO;


using Melsarex.UserControls;
using TeamShareSkype;
using Melsarex.Properties;

namespace Melsarex.HostWizard
{
    public partial class StartSession : BaseWizardPage
    {
        private ServerController m_controller = null;
        private ParticitooProperties m_properties = null;
        


        public StartSession(ServerController m, ParticitooProperties properties)
        {
            m_controller = m;
            m_properties = properties;
            InitializeComponent();

            // Runs after InitializeComponent, which creates the checkbox and sets it to checked,
            // so the saved setting wins.
            cbShowWziard.Checked = m_properties.AutoStartWizard;

            

            this.OnFinishClicked += new EventHandler(StartSession_OnFinishClicked);
        }

        void StartSession_OnFinishClicked(object sender, EventArgs e)
        {
            m_properties.AutoStartWizard = cbShowWziard.Checked;
            m_properties.Save();
        }


        private void StartSession_Load(object sender, EventArgs e)
        {
            // The resource is loaded as RichText, so it must hold RTF markup or LoadFile throws.
            using (Stream s = GenerateStreamFromString(Melsarex.Properties.Resources.readytostartsession))
            {
                richTextBox1.LoadFile(s, RichTextBoxStreamType.RichText);
            }
        }

        private void tsbtnStartStopSession_OnLabelClicked(object sender, EventArgs e)
        {
            // If StartSession throws, the checkbox choice is not saved and the wizard is not
            // finished.
            m_controller.StartSession();

            m_properties.AutoStartWizard = cbShowWziard.Checked;
            m_properties.Save();

            DoFinish();
        }
    }
}
