using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Melsarex.HostWizard
{
    /// <summary>
    /// Shows its pages one at a time over the owner, moving on their Next and Previous. Cancel ends
    /// it with OnCancel; Finish, or a page's DoFinish, ends it with OnFinish.
    /// </summary>
    public class Wizard
    {
        private Form m_owner = null;
        private List<BaseWizardPage> m_pages = new List<BaseWizardPage>();
        private BaseWizardPage m_current = null;

        #region Events

        public event EventHandler OnCancel;
        public event EventHandler OnFinish;

        #endregion

        public Wizard(Form owner)
        {
            m_owner = owner;
        }

        public void AddPage(BaseWizardPage page)
        {
            m_pages.Add(page);
            page.OnNextClicked += page_OnNextClicked;
            page.OnPreviousClicked += page_OnPreviousClicked;
            page.OnFinishClicked += page_OnFinishClicked;
            page.OnCancelClicked += page_OnCancelClicked;
        }

        /// <summary>
        /// Shows the first page, centred over the owner.
        /// </summary>
        public void Start()
        {
            EndPage();
            BaseWizardPage first = m_pages[0];
            first.StartPosition = FormStartPosition.Manual;
            first.Location = new Point(m_owner.Left + (m_owner.Width - first.Width) / 2, m_owner.Top + (m_owner.Height - first.Height) / 2);
            ShowPage(0);
        }

        /// <summary>
        /// The page takes the place of the one shown.
        /// </summary>
        private void ShowPage(int index)
        {
            BaseWizardPage page = m_pages[index];
            if (m_current != null)
            {
                page.StartPosition = FormStartPosition.Manual;
                page.Location = m_current.Location;
                m_current.Hide();
            }
            m_current = page;
            page.SetNavigation(index > 0, index < m_pages.Count - 1);
            page.Show(m_owner);
        }

        private void EndPage()
        {
            if (m_current != null)
            {
                m_current.Hide();
                m_current = null;
            }
        }

        private void page_OnNextClicked(object sender, EventArgs e)
        {
            int index = m_pages.IndexOf((BaseWizardPage)sender);
            if (index < m_pages.Count - 1) ShowPage(index + 1);
        }

        private void page_OnPreviousClicked(object sender, EventArgs e)
        {
            int index = m_pages.IndexOf((BaseWizardPage)sender);
            if (index > 0) ShowPage(index - 1);
        }

        private void page_OnFinishClicked(object sender, EventArgs e)
        {
            EndPage();
            var h = OnFinish;
            if (h != null) h(this, e);
        }

        private void page_OnCancelClicked(object sender, EventArgs e)
        {
            EndPage();
            var h = OnCancel;
            if (h != null) h(this, e);
        }
    }
}
