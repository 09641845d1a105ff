/*
 * A WinForms user control for editing where the options file is kept and which password protection
 * applies to options and publishing. OnLoad copies values from the PodcastConfiguration singleton
 * into the controls, and OnSave writes them back, but only once a load has happened. Picking a
 * folder in the combo box or through Browse runs DirectoryChanged. That asks the configuration to
 * switch folders and then resets and saves the whole ConfigurationForm, or restores the previous
 * combo selection if the switch is refused. Checkbox clicks and password edits re-run
 * CheckPasswords, which shows a red or green match message.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using Evdador.Podium.Config.Interface;
using Evdador.Diagnostics;
#endregion

namespace Evdador.Podium.Config
{
    public class ConfigurationToolSettings : UserControl
    {
        #region Public Methods

        /// <summary>
        /// Releases the designer container only on an explicit dispose, then lets the base control
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both checkboxes share PasswordCheckBox_Click and both text boxes share
        /// PasswordTextBox_TextChanged, so any change re-checks the passwords. Layout stays
        /// suspended until every child is added to its group box.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_LabelOptionsFileLocation = new System.Windows.Forms.Label();
            this.m_CheckboxPassword = new System.Windows.Forms.CheckBox();
            this.m_LabelNewPassword = new System.Windows.Forms.Label();
            this.m_LabelConfirmNewPassword = new System.Windows.Forms.Label();
            this.m_TextBoxNewPassword = new System.Windows.Forms.TextBox();
            this.m_TextboxConfirmPassword = new System.Windows.Forms.TextBox();
            this.m_ConfigFileDirFolderBrowseDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.m_CheckBoxPublishPassword = new System.Windows.Forms.CheckBox();
            this.m_LabelPasswordDescription = new System.Windows.Forms.Label();
            this.m_LabelSamePassword = new System.Windows.Forms.Label();
            this.m_GroupBoxPasswordProtection = new System.Windows.Forms.GroupBox();
            this.m_passwordMatchLabel = new System.Windows.Forms.Label();
            this.m_LabelSetPasswords = new System.Windows.Forms.Label();
            this.m_GroupBoxOptionsFile = new System.Windows.Forms.GroupBox();
            this.m_ComboBoxConfigurationFileDirectory = new System.Windows.Forms.ComboBox();
            this.m_ButtonBrowse = new System.Windows.Forms.Button();
            this.m_GroupBoxPasswordProtection.SuspendLayout();
            this.m_GroupBoxOptionsFile.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LabelOptionsFileLocation
            // 
            this.m_LabelOptionsFileLocation.AutoSize = true;
            this.m_LabelOptionsFileLocation.Location = new System.Drawing.Point(13, 20);
            this.m_LabelOptionsFileLocation.Name = "m_LabelOptionsFileLocation";
            this.m_LabelOptionsFileLocation.Size = new System.Drawing.Size(438, 13);
            this.m_LabelOptionsFileLocation.TabIndex = 0;
            this.m_LabelOptionsFileLocation.Text = "Set a location where you would like to save your options OR choose an existing op" +
                "tions file.";
            // 
            // m_CheckboxPassword
            // 
            this.m_CheckboxPassword.AutoSize = true;
            this.m_CheckboxPassword.Checked = true;
            this.m_CheckboxPassword.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckboxPassword.Location = new System.Drawing.Point(139, 29);
            this.m_CheckboxPassword.Name = "m_CheckboxPassword";
            this.m_CheckboxPassword.Size = new System.Drawing.Size(78, 17);
            this.m_CheckboxPassword.TabIndex = 3;
            this.m_CheckboxPassword.Text = "Options file";
            this.m_CheckboxPassword.UseVisualStyleBackColor = true;
            this.m_CheckboxPassword.Click += new System.EventHandler(this.PasswordCheckBox_Click);
            // 
            // m_LabelNewPassword
            // 
            this.m_LabelNewPassword.AutoSize = true;
            this.m_LabelNewPassword.Location = new System.Drawing.Point(13, 110);
            this.m_LabelNewPassword.Name = "m_LabelNewPassword";
            this.m_LabelNewPassword.Size = new System.Drawing.Size(53, 13);
            this.m_LabelNewPassword.TabIndex = 4;
            this.m_LabelNewPassword.Text = "Password";
            // 
            // m_LabelConfirmNewPassword
            // 
            this.m_LabelConfirmNewPassword.AutoSize = true;
            this.m_LabelConfirmNewPassword.Location = new System.Drawing.Point(13, 142);
            this.m_LabelConfirmNewPassword.Name = "m_LabelConfirmNewPassword";
            this.m_LabelConfirmNewPassword.Size = new System.Drawing.Size(90, 13);
            this.m_LabelConfirmNewPassword.TabIndex = 5;
            this.m_LabelConfirmNewPassword.Text = "Confirm password";
            // 
            // m_TextBoxNewPassword
            // 
            this.m_TextBoxNewPassword.Location = new System.Drawing.Point(139, 107);
            this.m_TextBoxNewPassword.Name = "m_TextBoxNewPassword";
            this.m_TextBoxNewPassword.PasswordChar = '*';
            this.m_TextBoxNewPassword.Size = new System.Drawing.Size(258, 20);
            this.m_TextBoxNewPassword.TabIndex = 6;
            this.m_TextBoxNewPassword.TextChanged += new System.EventHandler(this.PasswordTextBox_TextChanged);
            // 
            // m_TextboxConfirmPassword
            // 
            this.m_TextboxConfirmPassword.Location = new System.Drawing.Point(139, 142);
            this.m_TextboxConfirmPassword.Name = "m_TextboxConfirmPassword";
            this.m_TextboxConfirmPassword.PasswordChar = '*';
            this.m_TextboxConfirmPassword.Size = new System.Drawing.Size(258, 20);
            this.m_TextboxConfirmPassword.TabIndex = 7;
            this.m_TextboxConfirmPassword.TextChanged += new System.EventHandler(this.PasswordTextBox_TextChanged);
            // 
            // m_CheckBoxPublishPassword
            // 
            this.m_CheckBoxPublishPassword.AutoSize = true;
            this.m_CheckBoxPublishPassword.Checked = true;
            this.m_CheckBoxPublishPassword.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckBoxPublishPassword.Location = new System.Drawing.Point(139, 52);
            this.m_CheckBoxPublishPassword.Name = "m_CheckBoxPublishPassword";
            this.m_CheckBoxPublishPassword.Size = new System.Drawing.Size(74, 17);
            this.m_CheckBoxPublishPassword.TabIndex = 3;
            this.m_CheckBoxPublishPassword.Text = "Publishing";
            this.m_CheckBoxPublishPassword.UseVisualStyleBackColor = true;
            this.m_CheckBoxPublishPassword.Click += new System.EventHandler(this.PasswordCheckBox_Click);
            // 
            // m_LabelPasswordDescription
            // 
            this.m_LabelPasswordDescription.Location = new System.Drawing.Point(136, 73);
            this.m_LabelPasswordDescription.Name = "m_LabelPasswordDescription";
            this.m_LabelPasswordDescription.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.m_LabelPasswordDescription.Size = new System.Drawing.Size(409, 16);
            this.m_LabelPasswordDescription.TabIndex = 8;
            this.m_LabelPasswordDescription.Text = "If you set a publishing password your options file will also require a password." +
                "";
            // 
            // m_LabelSamePassword
            // 
            this.m_LabelSamePassword.AutoSize = true;
            this.m_LabelSamePassword.Location = new System.Drawing.Point(136, 176);
            this.m_LabelSamePassword.Name = "m_LabelSamePassword";
            this.m_LabelSamePassword.Size = new System.Drawing.Size(304, 13);
            this.m_LabelSamePassword.TabIndex = 9;
            this.m_LabelSamePassword.Text = "The same password will be used for the options and publishing.";
            // 
            // m_GroupBoxPasswordProtection
            // 
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_passwordMatchLabel);
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_LabelSetPasswords);
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_LabelSamePassword);
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_LabelPasswordDescription);
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_TextboxConfirmPassword);
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_TextBoxNewPassword);
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_LabelConfirmNewPassword);
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_LabelNewPassword);
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_CheckBoxPublishPassword);
            this.m_GroupBoxPasswordProtection.Controls.Add(this.m_CheckboxPassword);
            this.m_GroupBoxPasswordProtection.Location = new System.Drawing.Point(15, 113);
            this.m_GroupBoxPasswordProtection.Name = "m_GroupBoxPasswordProtection";
            this.m_GroupBoxPasswordProtection.Size = new System.Drawing.Size(613, 206);
            this.m_GroupBoxPasswordProtection.TabIndex = 10;
            this.m_GroupBoxPasswordProtection.TabStop = false;
            this.m_GroupBoxPasswordProtection.Text = "Password Protection";
            // 
            // m_passwordMatchLabel
            // 
            this.m_passwordMatchLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_passwordMatchLabel.Location = new System.Drawing.Point(403, 107);
            this.m_passwordMatchLabel.Margin = new System.Windows.Forms.Padding(3);
            this.m_passwordMatchLabel.Name = "m_passwordMatchLabel";
            this.m_passwordMatchLabel.Size = new System.Drawing.Size(204, 55);
            this.m_passwordMatchLabel.TabIndex = 11;
            this.m_passwordMatchLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_LabelSetPasswords
            // 
            this.m_LabelSetPasswords.AutoSize = true;
            this.m_LabelSetPasswords.Location = new System.Drawing.Point(13, 30);
            this.m_LabelSetPasswords.Name = "m_LabelSetPasswords";
            this.m_LabelSetPasswords.Size = new System.Drawing.Size(76, 13);
            this.m_LabelSetPasswords.TabIndex = 10;
            this.m_LabelSetPasswords.Text = "Set passwords";
            // 
            // m_GroupBoxOptionsFile
            // 
            this.m_GroupBoxOptionsFile.Controls.Add(this.m_ComboBoxConfigurationFileDirectory);
            this.m_GroupBoxOptionsFile.Controls.Add(this.m_LabelOptionsFileLocation);
            this.m_GroupBoxOptionsFile.Controls.Add(this.m_ButtonBrowse);
            this.m_GroupBoxOptionsFile.Location = new System.Drawing.Point(15, 17);
            this.m_GroupBoxOptionsFile.Name = "m_GroupBoxOptionsFile";
            this.m_GroupBoxOptionsFile.Size = new System.Drawing.Size(613, 90);
            this.m_GroupBoxOptionsFile.TabIndex = 11;
            this.m_GroupBoxOptionsFile.TabStop = false;
            this.m_GroupBoxOptionsFile.Text = "Option file";
            // 
            // m_ComboBoxConfigurationFileDirectory
            // 
            this.m_ComboBoxConfigurationFileDirectory.BackColor = System.Drawing.SystemColors.Window;
            this.m_ComboBoxConfigurationFileDirectory.FormattingEnabled = true;
            this.m_ComboBoxConfigurationFileDirectory.Location = new System.Drawing.Point(16, 46);
            this.m_ComboBoxConfigurationFileDirectory.Name = "m_ComboBoxConfigurationFileDirectory";
            this.m_ComboBoxConfigurationFileDirectory.Size = new System.Drawing.Size(510, 21);
            this.m_ComboBoxConfigurationFileDirectory.TabIndex = 1;
            this.m_ComboBoxConfigurationFileDirectory.SelectedIndexChanged += new System.EventHandler(this.ConfigurationFileDirectoryComboBox_SelectedIndexChanged);
            // 
            // m_ButtonBrowse
            // 
            this.m_ButtonBrowse.Location = new System.Drawing.Point(537, 46);
            this.m_ButtonBrowse.Name = "m_ButtonBrowse";
            this.m_ButtonBrowse.Size = new System.Drawing.Size(59, 23);
            this.m_ButtonBrowse.TabIndex = 2;
            this.m_ButtonBrowse.Text = "Browse";
            this.m_ButtonBrowse.UseVisualStyleBackColor = true;
            this.m_ButtonBrowse.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // ConfigurationToolSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_GroupBoxOptionsFile);
            this.Controls.Add(this.m_GroupBoxPasswordProtection);
            this.Name = "ConfigurationToolSettings";
            this.Size = new System.Drawing.Size(684, 346);
            this.m_GroupBoxPasswordProtection.ResumeLayout(false);
            this.m_GroupBoxPasswordProtection.PerformLayout();
            this.m_GroupBoxOptionsFile.ResumeLayout(false);
            this.m_GroupBoxOptionsFile.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns false if the publish checkbox has not been created yet; otherwise returns its
        /// checked state.
        /// </summary>
        public bool PublishPasswordCheckBoxChecked
        {
            get
            {
                bool result = false;

                if (null != m_CheckBoxPublishPassword)
                {
                    result = m_CheckBoxPublishPassword.Checked;
                }
            

                return result;
            }
        }
        #endregion

        #region Public Constructors

        public ConfigurationToolSettings()
            : base()
        {
            // Controls must exist before OnLoad calls LoadSettings, which reads and writes them.
            InitializeComponent();
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// Only an OK result copies the chosen path into the combo text and switches folders;
        /// Cancel changes nothing.
        /// </summary>
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            if (m_ConfigFileDirFolderBrowseDialog.ShowDialog() == DialogResult.OK)
            {
                m_ComboBoxConfigurationFileDirectory.Text = m_ConfigFileDirFolderBrowseDialog.SelectedPath;
                DirectoryChanged();
            }
        }


        /// <summary>
        /// Keeps the rule that a publishing password implies an options password. The options box
        /// is forced on and locked while publishing is checked. The text boxes are enabled when
        /// either box is checked; with both unchecked they are disabled and the match label is
        /// cleared.
        /// </summary>
        private void PasswordCheckBox_Click(object sender, EventArgs e)
        {
            if (m_CheckBoxPublishPassword.Checked)
            {
                // If for publishing then the user must also have it for the options
                m_CheckboxPassword.Checked = true;
                m_CheckboxPassword.Enabled = false; 
            }
            else
            {
                m_CheckboxPassword.Enabled = true;
            }


            bool enabled = UsingPasswords();

            m_TextBoxNewPassword.Enabled = enabled;
            m_TextboxConfirmPassword.Enabled = enabled;

            CheckPasswords();
        }


        #endregion

        #region Overrides

        protected override void OnLoad(EventArgs e)
        {
            // The base call raises the Load event first, so Load subscribers run before the
            // settings are filled in.
            base.OnLoad(e);
            LoadSettings();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checkbox states and both text boxes are set before the click handler runs, so enabling
        /// and the match label reflect the loaded values. The stored password goes into both boxes,
        /// so it shows as matching.
        /// </summary>
        private void LoadSettings()
        {
            PodcastConfiguration config = PodcastConfiguration.GetInstance();

            m_CheckboxPassword.Checked = config.PasswordChecking;
            m_CheckBoxPublishPassword.Checked = config.PublishPasswordChecking;

            m_TextBoxNewPassword.Text = config.Password;
            m_TextboxConfirmPassword.Text = config.Password;
            
            // The handler ignores sender and e, so null arguments are acceptable.
            PasswordCheckBox_Click(null, null); // Fire off to set the enabling off the appropriate password boxes

            m_ComboBoxConfigurationFileDirectory.Items.Clear();

           
            // A null list leaves the combo with no items, but its text is still set to the current
            // folder below.
            List<string> configs = config.GetConfigurationFileList();

            if (configs != null)
            {
                foreach (string f in configs)
                {
                    m_ComboBoxConfigurationFileDirectory.Items.Add(f);
                }
            }

            string folder = config.GetConfigFileDirectory();
           
            m_ComboBoxConfigurationFileDirectory.Text = folder;

            // Only ready to save after the settings are loaded once, or else altered data could be saved if we're about to save
            m_bSettingsLoaded = true;
        }
        
        #endregion
        #region Public Methods

        /// <summary>
        /// Rereads everything from the configuration, discarding unsaved edits in this control.
        /// </summary>
        public void Reset()
        {
            LoadSettings();
        }

        /// <summary>
        /// Does nothing before the first LoadSettings. Both flags are always written. The password
        /// is written when either box is checked, e.g. options unchecked but publish checked still
        /// saves it.
        /// </summary>
        public void OnSave()
        {
            if (m_bSettingsLoaded)
            {
                PodcastConfiguration config = PodcastConfiguration.GetInstance();

                bool saveTextPasswords = true;

                if (m_CheckboxPassword.Checked)
                {
                    config.PasswordChecking = true;
                    saveTextPasswords = true;
                }
                else
                {
                    config.PasswordChecking = false;
                    saveTextPasswords = false;
                }

                if (m_CheckBoxPublishPassword.Checked)
                {
                    config.PublishPasswordChecking = true;
                    saveTextPasswords = true;
                }
                else
                {
                    config.PublishPasswordChecking = false;
                }

                // If the two entries differ, the previously stored password is kept without any
                // message, although the flags are still saved.
                if (saveTextPasswords && (m_TextBoxNewPassword.Text == m_TextboxConfirmPassword.Text))
                {
                    config.Password = m_TextBoxNewPassword.Text;
                }

            }
 
        }

        /// <summary>
        /// True when either checkbox is checked; this drives both text box enabling and the match
        /// message.
        /// </summary>
        public bool UsingPasswords()
        {
            return ((m_CheckboxPassword.Checked) ||
                    (m_CheckBoxPublishPassword.Checked));

        }

        /// <summary>
        /// Uses plain string equality, so two empty boxes count as matching.
        /// </summary>
        public bool PasswordsMatch()
        {
            return (m_TextBoxNewPassword.Text == m_TextboxConfirmPassword.Text);
        }

        /// <summary>
        /// Shows a message only while passwords are in use; the text comes from localized resources
        /// via Sr.
        /// </summary>
        private void CheckPasswords()
        {
            if (UsingPasswords())
            {
                if (!PasswordsMatch())
                {
                    m_passwordMatchLabel.ForeColor = Color.Red;
                    m_passwordMatchLabel.Text = Sr.GetString("PasswordsDoNotMatch");
                }
                else
                {
                    m_passwordMatchLabel.ForeColor = Color.Green;
                    m_passwordMatchLabel.Text = Sr.GetString("PasswordsDoMatch");

                }
            }
            else
            {

                // Only the text is cleared; the last color remains but has nothing to show.
                m_passwordMatchLabel.Text = ""; 
            }
        }

        #endregion

        #region Member Variables

        private IContainer components = null;
        private Label m_LabelOptionsFileLocation;
        private ComboBox m_ComboBoxConfigurationFileDirectory;
        private Button m_ButtonBrowse;
        private CheckBox m_CheckboxPassword;
        private Label m_LabelNewPassword;
        private Label m_LabelConfirmNewPassword;
        private TextBox m_TextBoxNewPassword;
        private TextBox m_TextboxConfirmPassword;
        private FolderBrowserDialog m_ConfigFileDirFolderBrowseDialog;
        /// <summary>
        /// False until LoadSettings has run; OnSave checks it.
        /// </summary>
        private bool m_bSettingsLoaded;
        #endregion
        private CheckBox m_CheckBoxPublishPassword;
        private Label m_LabelPasswordDescription;
        private Label m_LabelSamePassword;
        private GroupBox m_GroupBoxPasswordProtection;
        private GroupBox m_GroupBoxOptionsFile;
        private Label m_LabelSetPasswords;
        private Label m_passwordMatchLabel;

        /// <summary>
        /// Selection restored when a folder change is refused; it is 0 until the first selection
        /// change is handled.
        /// </summary>
        private int m_previousConfigurationDirectoryIndex;
        /// <summary>
        /// Reentrancy guard, because DirectoryChanged can set SelectedIndex and raise this event
        /// again; the nested call returns at once.
        /// </summary>
        private bool m_selectedIndexChanging;

        private void PasswordTextBox_TextChanged(object sender, EventArgs e)
        {
            CheckPasswords();
        }

        private void ConfigurationFileDirectoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_selectedIndexChanging)
            {
                return;
            }
            
            m_selectedIndexChanging = true;
            DirectoryChanged();
            m_selectedIndexChanging = false;
            m_previousConfigurationDirectoryIndex = m_ComboBoxConfigurationFileDirectory.SelectedIndex;
        }


        /// <summary>
        /// When the configuration accepts the new folder, the form is reset and then saved, so
        /// settings are reloaded and written for that folder. A permission error only reports the
        /// problem. The other errors reset the form before reporting.
        /// </summary>
        private void DirectoryChanged()
        {
            try
            {
                PodcastConfiguration config = PodcastConfiguration.GetInstance();
                if (config.ChangeSavedFolder(m_ComboBoxConfigurationFileDirectory.Text))
                {
                    ConfigurationForm form = ConfigurationForm.GetInstance();
                    form.Reset();
                    form.Save();
                }
                else
                {
                    // A refused folder puts the combo back on the previous entry, and that event
                    // is swallowed by the guard.
                    m_ComboBoxConfigurationFileDirectory.SelectedIndex = m_previousConfigurationDirectoryIndex;
                }
            }
            catch (ConfigPermissionException cpe)
            {
                // The read-only case leaves the form as it is and only informs the user.
                String sErrMsg = String.Format(Sr.GetString("ReadOnlyConfigFile", cpe.Filename));
                System.Windows.Forms.MessageBox.Show(sErrMsg, ConfigurationForm.ProductApplicationName,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ConfigFileNotFoundException cfnfe)
            {
                ResetAll();

                String sErrMsg = String.Format(Sr.GetString("FileLoadError", cfnfe.Filename, PodcastConfiguration.GetInstance().GetConfigFileDirectory()));
                System.Windows.Forms.MessageBox.Show(sErrMsg, ConfigurationForm.ProductApplicationName,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (FileNotFoundException fnfe)
            {
                ResetAll();
                
                String sErrMsg = String.Format(Sr.GetString("FileLoadError", fnfe.FileName, PodcastConfiguration.GetInstance().GetConfigFileDirectory()));
                System.Windows.Forms.MessageBox.Show(sErrMsg, ConfigurationForm.ProductApplicationName,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (DirectoryNotFoundException dnfe)
            {
                ResetAll();

                String sErrMsg = String.Format(Sr.GetString("DirectoryNotFound", dnfe.Message));
                System.Windows.Forms.MessageBox.Show(sErrMsg, ConfigurationForm.ProductApplicationName,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            catch (ConfigDirectoryNotFoundException cdnfe)
            {
                ResetAll();

                String sErrMsg = String.Format(Sr.GetString("DirectoryNotFound", cdnfe.Directory));
                System.Windows.Forms.MessageBox.Show(sErrMsg, ConfigurationForm.ProductApplicationName,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // Catches anything not handled above; it is traced before the generic message is
                // shown.
                ResetAll();
                Evdador.Diagnostics.Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);
                System.Windows.Forms.MessageBox.Show(Sr.GetString("UnknownLoadError"), ConfigurationForm.ProductApplicationName,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reloads every page of the ConfigurationForm singleton from the current configuration.
        /// </summary>
        private void ResetAll()
        {
            ConfigurationForm form = ConfigurationForm.GetInstance();
            form.Reset();
        }
    }
}
