using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Melsarex;
using TeamShareSkype;

namespace Melsarex.HostWizard
{
    /// <summary>
    /// The host's available contacts and the session's participants; adding and removing go
    /// through the controller.
    /// </summary>
    public class SelectParticipant : BaseWizardPage
    {
        private Label lblContacts;
        private Label lblParticipants;
        private ListBox lbContacts;
        private ListBox lbParticipants;
        private Button btnAdd;
        private Button btnRemove;
        private ServerController m_controller = null;

        private void InitializeComponent()
        {
            this.lblContacts = new System.Windows.Forms.Label();
            this.lblParticipants = new System.Windows.Forms.Label();
            this.lbContacts = new System.Windows.Forms.ListBox();
            this.lbParticipants = new System.Windows.Forms.ListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblContacts
            // 
            this.lblContacts.AutoSize = true;
            this.lblContacts.Location = new System.Drawing.Point(183, 45);
            this.lblContacts.Name = "lblContacts";
            this.lblContacts.Size = new System.Drawing.Size(95, 13);
            this.lblContacts.TabIndex = 3;
            this.lblContacts.Text = "Skype contacts";
            // 
            // lblParticipants
            // 
            this.lblParticipants.AutoSize = true;
            this.lblParticipants.Location = new System.Drawing.Point(411, 45);
            this.lblParticipants.Name = "lblParticipants";
            this.lblParticipants.Size = new System.Drawing.Size(62, 13);
            this.lblParticipants.TabIndex = 4;
            this.lblParticipants.Text = "Participants";
            // 
            // lbContacts
            // 
            this.lbContacts.DisplayMember = "FullName";
            this.lbContacts.Location = new System.Drawing.Point(183, 62);
            this.lbContacts.Name = "lbContacts";
            this.lbContacts.Size = new System.Drawing.Size(150, 212);
            this.lbContacts.TabIndex = 5;
            // 
            // lbParticipants
            // 
            this.lbParticipants.DisplayMember = "FullName";
            this.lbParticipants.Location = new System.Drawing.Point(411, 62);
            this.lbParticipants.Name = "lbParticipants";
            this.lbParticipants.Size = new System.Drawing.Size(150, 212);
            this.lbParticipants.TabIndex = 8;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(339, 130);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(66, 23);
            this.btnAdd.TabIndex = 6;
            this.btnAdd.Text = "Add >";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(339, 160);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(66, 23);
            this.btnRemove.TabIndex = 7;
            this.btnRemove.Text = "< Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // SelectParticipant
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.lbParticipants);
            this.Controls.Add(this.lbContacts);
            this.Controls.Add(this.lblParticipants);
            this.Controls.Add(this.lblContacts);
            this.HasFinish = true;
            this.HasNext = true;
            this.HasPrevious = true;
            this.Name = "SelectParticipant";
            this.StepText = "Choose the participants";
            this.Text = "Session Wizard";
            this.VisibleChanged += new System.EventHandler(this.SelectParticipant_VisibleChanged);
            this.Controls.SetChildIndex(this.lblContacts, 0);
            this.Controls.SetChildIndex(this.lblParticipants, 0);
            this.Controls.SetChildIndex(this.lbContacts, 0);
            this.Controls.SetChildIndex(this.lbParticipants, 0);
            this.Controls.SetChildIndex(this.btnAdd, 0);
            this.Controls.SetChildIndex(this.btnRemove, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public SelectParticipant(ServerController controller)
        {
            m_controller = controller;
            InitializeComponent();

            m_controller.OnContactListChanged += m_controller_ListChanged;
            m_controller.OnUserListChanged += m_controller_ListChanged;
        }

        /// <summary>
        /// The controller raises its list events on other threads; the lists are rebuilt on the page's.
        /// </summary>
        void m_controller_ListChanged(object sender, SkypeEventArgs e)
        {
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(UpdateLists));
            }
        }

        private void UpdateLists()
        {
            lbContacts.Items.Clear();
            IList<SkypeUser> contacts = m_controller.GetAvailableContacts();
            if (contacts != null)
            {
                foreach (SkypeUser u in contacts)
                {
                    lbContacts.Items.Add(u);
                }
            }
            lbParticipants.Items.Clear();
            foreach (SkypeUser u in m_controller.Participants)
            {
                lbParticipants.Items.Add(u);
            }
        }

        private void SelectParticipant_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible) UpdateLists();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            SkypeUser u = lbContacts.SelectedItem as SkypeUser;
            if (u != null)
            {
                m_controller.AddParticipant(u);
                UpdateLists();
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            SkypeUser u = lbParticipants.SelectedItem as SkypeUser;
            if (u != null)
            {
                m_controller.RemoveParticipant(u);
                UpdateLists();
            }
        }
    }
}
