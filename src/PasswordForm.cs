/*
 * Shows a password prompt. OK, or Enter in the masked text box, runs PasswordCheck, which passes
 * the typed text to the shared PodcastConfiguration instance. A match sets DialogResult.OK and
 * closes the form. A mismatch shows a localised error and keeps the form open for another try.
 * Close sets DialogResult.Cancel. With ControlBox off, the two buttons are the form's own ways to
 * end the dialog, and callers read DialogResult to learn the outcome.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Evdador.Podium.Config.Interface;

namespace Evdador.Podium.Config
{
    public class PasswordForm : Form
    {
        private IContainer components;
        private Label m_LabelEnterPassword;
        private Button m_ButtonOk;
        private Button m_ButtonClose;
        private TextBox m_TextBoxPassword;

        public PasswordForm()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so it replaces the icon set there.
            this.Icon = Properties.Resources.ToolFactoryConfigurationIcon;
        }

        private void OnClose(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnOK(object sender, EventArgs e)
        {
            this.PasswordCheck();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.PasswordCheck();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Focus is set in OnShown, once the form is visible, so typing goes straight into the
            // password box.
            this.m_TextBoxPassword.SelectionStart = 0;
            this.m_TextBoxPassword.Focus();
        }

        private void PasswordCheck()
        {
            PodcastConfiguration conf = PodcastConfiguration.GetInstance();
            if (conf.CheckPassword(this.m_TextBoxPassword.Text) == true)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show(this, Sr.GetString("InvalidPassword"), Sr.GetString("PasswordError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Focusing and selecting all the text lets the next keystrokes replace the wrong
                // entry.
                this.m_TextBoxPassword.Focus();
                this.m_TextBoxPassword.SelectAll();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_LabelEnterPassword = new System.Windows.Forms.Label();
            this.m_ButtonOk = new System.Windows.Forms.Button();
            this.m_ButtonClose = new System.Windows.Forms.Button();
            this.m_TextBoxPassword = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_LabelEnterPassword
            // 
            this.m_LabelEnterPassword.AutoSize = true;
            this.m_LabelEnterPassword.Location = new System.Drawing.Point(78, 23);
            this.m_LabelEnterPassword.Name = "m_LabelEnterPassword";
            this.m_LabelEnterPassword.Size = new System.Drawing.Size(137, 13);
            this.m_LabelEnterPassword.TabIndex = 0;
            this.m_LabelEnterPassword.Text = "Please enter your password";
            // 
            // m_ButtonOk
            // 
            this.m_ButtonOk.Location = new System.Drawing.Point(53, 88);
            this.m_ButtonOk.Name = "m_ButtonOk";
            this.m_ButtonOk.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonOk.TabIndex = 1;
            this.m_ButtonOk.Text = "OK";
            this.m_ButtonOk.UseVisualStyleBackColor = true;
            this.m_ButtonOk.Click += new System.EventHandler(this.OnOK);
            // 
            // m_ButtonClose
            // 
            this.m_ButtonClose.Location = new System.Drawing.Point(167, 88);
            this.m_ButtonClose.Name = "m_ButtonClose";
            this.m_ButtonClose.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonClose.TabIndex = 2;
            this.m_ButtonClose.Text = "Close";
            this.m_ButtonClose.UseVisualStyleBackColor = true;
            this.m_ButtonClose.Click += new System.EventHandler(this.OnClose);
            // 
            // m_TextBoxPassword
            // 
            this.m_TextBoxPassword.Location = new System.Drawing.Point(12, 53);
            this.m_TextBoxPassword.Name = "m_TextBoxPassword";
            this.m_TextBoxPassword.PasswordChar = '*';
            this.m_TextBoxPassword.Size = new System.Drawing.Size(268, 20);
            this.m_TextBoxPassword.TabIndex = 3;
            this.m_TextBoxPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            // 
            // PasswordForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 120);
            this.ControlBox = false;
            this.Controls.Add(this.m_TextBoxPassword);
            this.Controls.Add(this.m_ButtonClose);
            this.Controls.Add(this.m_ButtonOk);
            this.Controls.Add(this.m_LabelEnterPassword);
            this.Icon = Properties.Resources.PodiumConfigurationIcon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Password";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
