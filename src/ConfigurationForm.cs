/*
 * A single shared settings dialog for podcast publishing. It edits an FTP account and two embedded
 * panels, all held in the shared PodcastConfiguration object. The constructor loads the
 * configuration file, and OnLoad may ask for a password before copying the stored values into the
 * controls. Save and HasUnsavedChanges push the controls and both panels into the configuration,
 * and Save then writes the file; every closing path goes through OnFormClosing unless m_forceClose
 * is set. Connection tests run through PodcastConfiguration with a callback that is marshalled to
 * the UI thread by Invoke. That callback races a one-shot timeout timer, and m_timedOut and
 * m_connectionCompleted decide which of the two reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Evdador.Diagnostics;
using System.Drawing;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using Evdador.Network.FTPFolderBrowser;
using Evdador.Podium.Config.Interface;
using Evdador.Podium.Config.Properties;
using TraceLevel = System.Diagnostics.TraceLevel;

namespace Evdador.Podium.Config
{
	/// <summary>
	/// The constructor is private, so the only way to get a form is GetInstance or Instance, which
	/// always hand back the one stored in m_instance.
	/// </summary>
	public class ConfigurationForm : Form
	{
		const int ConnectionTimeout = 60; // In seconds.

		/// <summary>
		/// Lets OkButton_Click show the unset-password prompt at most once per form object; it is
		/// cleared after the first prompt whichever answer was given.
		/// </summary>
		bool m_ShowPasswordWarning = true;

		#region IDisposable Members

		/// <summary>
		/// The designer container owns m_toolTip, so disposing it also releases the tooltip before
		/// the base form cleans up its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		private System.ComponentModel.IContainer components;

		#region Windows Form Designer generated code

		/// <summary>
		/// Sizes, positions and texts come from the form's resources through ApplyResources, so
		/// most layout changes belong in the resource file, not here. The icon set here is replaced
		/// by the constructor straight after this runs.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.GroupBox ftpAvailabilityGroupBox;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationForm));
            System.Windows.Forms.GroupBox ftpAccountGroupBox;
            System.Windows.Forms.Label webAddressLabel;
            System.Windows.Forms.Label podcastFolderLabel;
            System.Windows.Forms.Label passwordLabel;
            System.Windows.Forms.Label usernameLabel;
            System.Windows.Forms.Label portLabel;
            System.Windows.Forms.Label addressLabel;
            System.Windows.Forms.GroupBox testConnectionGroupBox;
            this.m_checkFtpResultsLabel = new System.Windows.Forms.Label();
            this.m_checkFtpButton = new System.Windows.Forms.Button();
            this.m_webAddressTextBox = new System.Windows.Forms.TextBox();
            this.m_browsePodcastFolderButton = new System.Windows.Forms.Button();
            this.m_podcastFolderTextBox = new System.Windows.Forms.TextBox();
            this.m_anonymousCheckBox = new System.Windows.Forms.CheckBox();
            this.m_passwordTextBox = new System.Windows.Forms.TextBox();
            this.m_usernameTextBox = new System.Windows.Forms.TextBox();
            this.m_portTextBox = new System.Windows.Forms.TextBox();
            this.m_ftpAddressTextBox = new System.Windows.Forms.TextBox();
            this.m_testConnectionResultsLabel = new System.Windows.Forms.Label();
            this.m_testConnectionButton = new System.Windows.Forms.Button();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_publishFtpTabPage = new System.Windows.Forms.TabPage();
            this.m_podcastManagementTab = new System.Windows.Forms.TabPage();
            this.m_configToolSettings = new System.Windows.Forms.TabPage();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_podcastManagement = new Evdador.Podium.Config.PodcastManagement();
            this.m_configurationToolSettings = new Evdador.Podium.Config.ConfigurationToolSettings();
            ftpAvailabilityGroupBox = new System.Windows.Forms.GroupBox();
            ftpAccountGroupBox = new System.Windows.Forms.GroupBox();
            webAddressLabel = new System.Windows.Forms.Label();
            podcastFolderLabel = new System.Windows.Forms.Label();
            passwordLabel = new System.Windows.Forms.Label();
            usernameLabel = new System.Windows.Forms.Label();
            portLabel = new System.Windows.Forms.Label();
            addressLabel = new System.Windows.Forms.Label();
            testConnectionGroupBox = new System.Windows.Forms.GroupBox();
            ftpAvailabilityGroupBox.SuspendLayout();
            ftpAccountGroupBox.SuspendLayout();
            testConnectionGroupBox.SuspendLayout();
            this.m_tabControl.SuspendLayout();
            this.m_publishFtpTabPage.SuspendLayout();
            this.m_podcastManagementTab.SuspendLayout();
            this.m_configToolSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // ftpAvailabilityGroupBox
            // 
            ftpAvailabilityGroupBox.Controls.Add(this.m_checkFtpResultsLabel);
            ftpAvailabilityGroupBox.Controls.Add(this.m_checkFtpButton);
            resources.ApplyResources(ftpAvailabilityGroupBox, "ftpAvailabilityGroupBox");
            ftpAvailabilityGroupBox.Name = "ftpAvailabilityGroupBox";
            ftpAvailabilityGroupBox.TabStop = false;
            // 
            // m_checkFtpResultsLabel
            // 
            resources.ApplyResources(this.m_checkFtpResultsLabel, "m_checkFtpResultsLabel");
            this.m_checkFtpResultsLabel.Name = "m_checkFtpResultsLabel";
            // 
            // m_checkFtpButton
            // 
            resources.ApplyResources(this.m_checkFtpButton, "m_checkFtpButton");
            this.m_checkFtpButton.Name = "m_checkFtpButton";
            this.m_checkFtpButton.UseVisualStyleBackColor = true;
            this.m_checkFtpButton.Click += new System.EventHandler(this.CheckFtpButton_Click);
            // 
            // ftpAccountGroupBox
            // 
            ftpAccountGroupBox.Controls.Add(this.m_webAddressTextBox);
            ftpAccountGroupBox.Controls.Add(webAddressLabel);
            ftpAccountGroupBox.Controls.Add(this.m_browsePodcastFolderButton);
            ftpAccountGroupBox.Controls.Add(this.m_podcastFolderTextBox);
            ftpAccountGroupBox.Controls.Add(podcastFolderLabel);
            ftpAccountGroupBox.Controls.Add(this.m_anonymousCheckBox);
            ftpAccountGroupBox.Controls.Add(this.m_passwordTextBox);
            ftpAccountGroupBox.Controls.Add(passwordLabel);
            ftpAccountGroupBox.Controls.Add(this.m_usernameTextBox);
            ftpAccountGroupBox.Controls.Add(usernameLabel);
            ftpAccountGroupBox.Controls.Add(this.m_portTextBox);
            ftpAccountGroupBox.Controls.Add(portLabel);
            ftpAccountGroupBox.Controls.Add(this.m_ftpAddressTextBox);
            ftpAccountGroupBox.Controls.Add(addressLabel);
            resources.ApplyResources(ftpAccountGroupBox, "ftpAccountGroupBox");
            ftpAccountGroupBox.Name = "ftpAccountGroupBox";
            ftpAccountGroupBox.TabStop = false;
            // 
            // m_webAddressTextBox
            // 
            resources.ApplyResources(this.m_webAddressTextBox, "m_webAddressTextBox");
            this.m_webAddressTextBox.Name = "m_webAddressTextBox";
            // 
            // webAddressLabel
            // 
            resources.ApplyResources(webAddressLabel, "webAddressLabel");
            webAddressLabel.Name = "webAddressLabel";
            // 
            // m_browsePodcastFolderButton
            // 
            resources.ApplyResources(this.m_browsePodcastFolderButton, "m_browsePodcastFolderButton");
            this.m_browsePodcastFolderButton.Name = "m_browsePodcastFolderButton";
            this.m_browsePodcastFolderButton.UseVisualStyleBackColor = true;
            this.m_browsePodcastFolderButton.Click += new System.EventHandler(this.BrowsePodcastFolderButton_Click);
            // 
            // m_podcastFolderTextBox
            // 
            resources.ApplyResources(this.m_podcastFolderTextBox, "m_podcastFolderTextBox");
            this.m_podcastFolderTextBox.Name = "m_podcastFolderTextBox";
            // 
            // podcastFolderLabel
            // 
            resources.ApplyResources(podcastFolderLabel, "podcastFolderLabel");
            podcastFolderLabel.Name = "podcastFolderLabel";
            // 
            // m_anonymousCheckBox
            // 
            resources.ApplyResources(this.m_anonymousCheckBox, "m_anonymousCheckBox");
            this.m_anonymousCheckBox.Name = "m_anonymousCheckBox";
            this.m_anonymousCheckBox.UseVisualStyleBackColor = true;
            this.m_anonymousCheckBox.CheckedChanged += new System.EventHandler(this.AnonymousUserCheckBox_CheckedChanged);
            // 
            // m_passwordTextBox
            // 
            resources.ApplyResources(this.m_passwordTextBox, "m_passwordTextBox");
            this.m_passwordTextBox.Name = "m_passwordTextBox";
            this.m_passwordTextBox.UseSystemPasswordChar = true;
            // 
            // passwordLabel
            // 
            resources.ApplyResources(passwordLabel, "passwordLabel");
            passwordLabel.Name = "passwordLabel";
            // 
            // m_usernameTextBox
            // 
            resources.ApplyResources(this.m_usernameTextBox, "m_usernameTextBox");
            this.m_usernameTextBox.Name = "m_usernameTextBox";
            // 
            // usernameLabel
            // 
            resources.ApplyResources(usernameLabel, "usernameLabel");
            usernameLabel.Name = "usernameLabel";
            // 
            // m_portTextBox
            // 
            resources.ApplyResources(this.m_portTextBox, "m_portTextBox");
            this.m_portTextBox.Name = "m_portTextBox";
            this.m_portTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.PortTextBox_KeyPress);
            // 
            // portLabel
            // 
            resources.ApplyResources(portLabel, "portLabel");
            portLabel.Name = "portLabel";
            // 
            // m_ftpAddressTextBox
            // 
            resources.ApplyResources(this.m_ftpAddressTextBox, "m_ftpAddressTextBox");
            this.m_ftpAddressTextBox.Name = "m_ftpAddressTextBox";
            // 
            // addressLabel
            // 
            resources.ApplyResources(addressLabel, "addressLabel");
            addressLabel.Name = "addressLabel";
            // 
            // testConnectionGroupBox
            // 
            testConnectionGroupBox.Controls.Add(this.m_testConnectionResultsLabel);
            testConnectionGroupBox.Controls.Add(this.m_testConnectionButton);
            resources.ApplyResources(testConnectionGroupBox, "testConnectionGroupBox");
            testConnectionGroupBox.Name = "testConnectionGroupBox";
            testConnectionGroupBox.TabStop = false;
            // 
            // m_testConnectionResultsLabel
            // 
            resources.ApplyResources(this.m_testConnectionResultsLabel, "m_testConnectionResultsLabel");
            this.m_testConnectionResultsLabel.Name = "m_testConnectionResultsLabel";
            // 
            // m_testConnectionButton
            // 
            resources.ApplyResources(this.m_testConnectionButton, "m_testConnectionButton");
            this.m_testConnectionButton.Name = "m_testConnectionButton";
            this.m_testConnectionButton.UseVisualStyleBackColor = true;
            this.m_testConnectionButton.Click += new System.EventHandler(this.TestConnectionButton_Click);
            // 
            // m_tabControl
            // 
            this.m_tabControl.Controls.Add(this.m_publishFtpTabPage);
            this.m_tabControl.Controls.Add(this.m_podcastManagementTab);
            this.m_tabControl.Controls.Add(this.m_configToolSettings);
            resources.ApplyResources(this.m_tabControl, "m_tabControl");
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            this.m_tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.TabControl_Selected);
            // 
            // m_publishFtpTabPage
            // 
            this.m_publishFtpTabPage.Controls.Add(testConnectionGroupBox);
            this.m_publishFtpTabPage.Controls.Add(ftpAccountGroupBox);
            this.m_publishFtpTabPage.Controls.Add(ftpAvailabilityGroupBox);
            resources.ApplyResources(this.m_publishFtpTabPage, "m_publishFtpTabPage");
            this.m_publishFtpTabPage.Name = "m_publishFtpTabPage";
            this.m_publishFtpTabPage.UseVisualStyleBackColor = true;
            // 
            // m_podcastManagementTab
            // 
            this.m_podcastManagementTab.Controls.Add(this.m_podcastManagement);
            resources.ApplyResources(this.m_podcastManagementTab, "m_podcastManagementTab");
            this.m_podcastManagementTab.Name = "m_podcastManagementTab";
            this.m_podcastManagementTab.UseVisualStyleBackColor = true;
            // 
            // m_configToolSettings
            // 
            this.m_configToolSettings.Controls.Add(this.m_configurationToolSettings);
            resources.ApplyResources(this.m_configToolSettings, "m_configToolSettings");
            this.m_configToolSettings.Name = "m_configToolSettings";
            this.m_configToolSettings.UseVisualStyleBackColor = true;
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.UseVisualStyleBackColor = true;
            this.m_okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            this.m_cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // m_podcastManagement
            // 
            resources.ApplyResources(this.m_podcastManagement, "m_podcastManagement");
            this.m_podcastManagement.Name = "m_podcastManagement";
            // 
            // m_configurationToolSettings
            // 
            resources.ApplyResources(this.m_configurationToolSettings, "m_configurationToolSettings");
            this.m_configurationToolSettings.Name = "m_configurationToolSettings";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_tabControl);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = Resources.PodiumConfigurationIcon;
            this.MaximizeBox = false;
            this.Name = "ConfigurationForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ftpAvailabilityGroupBox.ResumeLayout(false);
            ftpAvailabilityGroupBox.PerformLayout();
            ftpAccountGroupBox.ResumeLayout(false);
            ftpAccountGroupBox.PerformLayout();
            testConnectionGroupBox.ResumeLayout(false);
            testConnectionGroupBox.PerformLayout();
            this.m_tabControl.ResumeLayout(false);
            this.m_publishFtpTabPage.ResumeLayout(false);
            this.m_podcastManagementTab.ResumeLayout(false);
            this.m_configToolSettings.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

	    /// <summary>
	    /// Same object as GetInstance; the form is created on first access.
	    /// </summary>
	    public static ConfigurationForm Instance
		{
			get { return GetInstance(); }
        }

		/// <summary>
		/// Load failures are reported in message boxes but never stop construction, so the form
		/// opens even when the file could not be read.
		/// </summary>
		ConfigurationForm()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// Load the application icon.
			Icon = Resources.ToolFactoryConfigurationIcon;
			// The title is looked up through ProductApplicationName, the same text used as the
			// caption of this form's error boxes.
			Text = ProductApplicationName;

			PodcastConfiguration config = PodcastConfiguration.Instance;
			try
			{
				// The writability check runs only when loading reports true.
				if (config.LoadConfigurationFile())
				{
					try
					{
						// Its return value is not used; only a ConfigPermissionException thrown
						// from it is acted on, and the inner catch keeps that case from reaching
						// the outer ReadOnlyConfigFile handler.
						config.IsConfigFileWritable();
					}
					catch (ConfigPermissionException cpe)
					{
						Trace.WriteLine(cpe, TraceLevel.Error);
						MessageBox.Show(Sr.GetString("PermissionError"), ProductApplicationName,
										MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			catch (ConfigPermissionException cpe)
			{
				string message = string.Format(Sr.GetString("ReadOnlyConfigFile", cpe.Filename));
				MessageBox.Show(message, ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (ConfigFileNotFoundException cfnfe)
			{
				string message = string.Format(Sr.GetString("FileLoadError", cfnfe.Filename, config.GetConfigFileDirectory()));
				MessageBox.Show(message, ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (ConfigDirectoryNotFoundException cdnfe)
			{
				string message = string.Format(Sr.GetString("DirectoryNotFound", cdnfe.Directory));
				MessageBox.Show(message, ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex, TraceLevel.Error);
				MessageBox.Show(Sr.GetString("UnknownLoadError"), ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

        /// <summary>
        /// Looked up from the string resources on every read rather than cached.
        /// </summary>
        public static string ProductApplicationName
        {
            get
            {
                return Sr.GetString("ToolFactory_ApplicationName");
            }
        }

		/// <summary>
		/// The base call comes first so any Load subscribers run before the password check.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			PodcastConfiguration config = PodcastConfiguration.Instance;
			if (config.PasswordChecking)
			{
				PasswordForm passForm = new PasswordForm();
				if (passForm.ShowDialog() == DialogResult.Cancel)
				{
					// Without m_forceClose, OnFormClosing would offer to save settings the user
					// was never shown.
					m_forceClose = true;
					Close();
					return;
				}
			}
			// This resets the configuration and then fills the text boxes from it.
			LoadDistributionSettingsFromPodcastConfiguration();

			// Setting Checked to the value it already has raises no CheckedChanged event, so the
			// enabled state of the credential boxes is set here explicitly.
			UpdateDistributionUserInterface();
		}


	    private void OkButton_Click(object sender, EventArgs e)
		{
			// Passwords must be entered twice and the entries must match.
			if (m_configurationToolSettings.UsingPasswords() &&
				!m_configurationToolSettings.PasswordsMatch())
			{
				// The form stays open on the tab where the two password entries differ.
				m_tabControl.SelectedTab = m_configToolSettings;
				return;
			}

			PodcastConfiguration config = PodcastConfiguration.Instance;
			// Prompts only when no configuration file was loaded and the publish-password box is
			// unchecked. Yes moves to the tool settings tab and leaves the form open; No saves and
			// closes. Either way the flag is cleared, so the next OK click saves straight away.
			if (m_ShowPasswordWarning && !config.ConfigFileLoaded &&
				!m_configurationToolSettings.PublishPasswordCheckBoxChecked)
			{
				DialogResult result = MessageBox.Show(this, Sr.GetString("FormClosingPromptPasswordSet"),
														Sr.GetString("FormClosingPromptPasswordSetTitle"),
														MessageBoxButtons.YesNo,
														MessageBoxIcon.Question,
														MessageBoxDefaultButton.Button1);
				switch (result)
				{
					case DialogResult.Yes:
						m_tabControl.SelectTab(m_configToolSettings);
						break;
					case DialogResult.No:
						if (Save())
						{
							m_forceClose = true;
							Close();
						}
						break;
				}
				m_ShowPasswordWarning = false;
				return;
			}
			// Save shows its own error box, so a false result simply keeps the form open.
			if (Save())
			{
				m_forceClose = true;
				Close();
			}
		}

	    /// <summary>
	    /// m_forceClose makes OnFormClosing skip the unsaved-changes prompt, so nothing is written
	    /// to the file on this path.
	    /// </summary>
	    private void CancelButton_Click(object sender, EventArgs e)
		{
			Trace.WriteLine("CancelButton_Click", TraceLevel.Info);
			m_forceClose = true;
			Close();
			Trace.WriteLine("CancelButton_Click Done", TraceLevel.Info);
		}

		/// <summary>
		/// This covers closes that don't come through OK or Cancel, such as the title bar button.
		/// Another handler that has already set Cancel is left alone.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			if (!m_forceClose && !e.Cancel)
			{
				// True from CheckAndPromptToSave keeps the form open.
				e.Cancel = CheckAndPromptToSave();
			}
		}

		/// <summary>
		/// Returns true when quitting may go ahead: either the management panel is idle, or the
		/// user answered Yes to quitting while it is busy.
		/// </summary>
		private bool ConfirmQuitIfBusy()
		{
			if (m_podcastManagement.Busy)
			{
				string busyMessage = Sr.GetString("ConfirmQuitWhileBusy", m_podcastManagement.BusyReason);
				DialogResult dialogResult = MessageBox.Show(
					busyMessage, Sr.GetString("PodiumOptions"), MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
				return (dialogResult == DialogResult.Yes);
			}
			return true;
		}

		/// <summary>
		/// Returns true to cancel the close. Busy and refused gives true. Unsaved changes with Yes
		/// and a failed save gives true, and Cancel gives true. Yes with a successful save, No, or
		/// no changes at all gives false.
		/// </summary>
		private bool CheckAndPromptToSave()
		{
			if (!ConfirmQuitIfBusy())
			{
				return true;
			}

			if (HasUnsavedChanges())
			{
				DialogResult dialogResult = MessageBox.Show(this, Sr.GetString("FormClosingWithUnsavedChangesText"),
															Sr.GetString("FormClosingWithUnsavedChangesTitle"),
															MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
															MessageBoxDefaultButton.Button1);
				switch (dialogResult)
				{
					case DialogResult.Yes:
						if (!Save())
						{
							return true;
						}
						break;
					case DialogResult.No:
						break;
					case DialogResult.Cancel:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// To compare, it writes the current control values and both panels into the shared
		/// configuration and then reads SettingModified. Those edits remain in the in-memory
		/// configuration even if the user then picks No; only the file write is skipped.
		/// </summary>
		private bool HasUnsavedChanges()
		{
			PodcastConfiguration config = PodcastConfiguration.Instance;
			SaveDistributionSettingsToPodcastConfiguration();
			m_podcastManagement.OnSave();
			m_configurationToolSettings.OnSave();
			return config.SettingModified;
		}

		/// <summary>
		/// Returns true only when every step, including writing the file, finished without an
		/// exception. Each failure is logged and shown with a message that matches the exception
		/// type.
		/// </summary>
		public bool Save()
		{
			PodcastConfiguration config = PodcastConfiguration.Instance;
			bool rtn = false;
			try
			{
				Trace.WriteLine("Save ", TraceLevel.Info);
				SaveDistributionSettingsToPodcastConfiguration();
				m_podcastManagement.OnSave();
				m_configurationToolSettings.OnSave();
				config.SaveConfigurationFile();
				rtn = true;
			}
			catch (ConfigPermissionException cpe)
			{
				Trace.WriteLine(cpe, TraceLevel.Error);
				MessageBox.Show(Sr.GetString("ReadOnlyConfigFile", cpe.Filename), ProductApplicationName, MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			catch (ConfigFileNotFoundException cfnfe)
			{
				Trace.WriteLine(cfnfe, TraceLevel.Error);
				MessageBox.Show(Sr.GetString("FileLoadError", cfnfe.Filename, config.GetConfigFileDirectory()), ProductApplicationName,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (ConfigDirectoryNotFoundException cdnfe)
			{
				Trace.WriteLine(cdnfe, TraceLevel.Error);
				MessageBox.Show(Sr.GetString("DirectoryNotFound", cdnfe.Directory), ProductApplicationName,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex, TraceLevel.Error);
				MessageBox.Show(Sr.GetString("UnknownSaveError"), ProductApplicationName, MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			Trace.WriteLine("Save Done", TraceLevel.Info);
			return rtn;
		}

		/// <summary>
		/// Both the text boxes and the two panels go back to the stored configuration, because the
		/// load path calls config.Reset first.
		/// </summary>
		public void Reset()
		{
			ResetDistributionSettingsFromPodcastConfiguration();
			m_podcastManagement.Reset();
			m_configurationToolSettings.Reset();
		}

		/// <summary>
		/// No locking is done; the form is created on the first call and that same object is
		/// returned on every later call.
		/// </summary>
		public static ConfigurationForm GetInstance()
		{
			if (m_instance == null)
			{
				m_instance = new ConfigurationForm();
			}
			return m_instance;
		}

		private void TabControl_Selected(object sender, TabControlEventArgs e)
		{
			// Index 1 is the podcast management tab, the second page added to the tab control.
			if (e.TabPageIndex == 1)
			{
				DistributionSettings settings = GetDistributionUserInterface();
				PodcastConfiguration config = PodcastConfiguration.Instance;
				// When the FTP fields differ from the configuration, they are applied first and
				// the management panel is reset so it works against the account now on screen.
				if (!config.Match(settings))
				{
					config.SetConfiguration(settings);
					m_podcastManagement.Reset();
				}
			}
		}

		private void LoadDistributionSettingsFromPodcastConfiguration()
		{
			PodcastConfiguration config = PodcastConfiguration.Instance;
			// Reset runs before the fields are read, so the boxes show the stored state and not
			// edits left in memory.
			config.Reset();
			m_podcastFolderTextBox.Text = config.PodcastFolder;
			m_ftpAddressTextBox.Text = config.FtpAddress;
			m_portTextBox.Text = config.Port.ToString();
			if (config.AnonymousUser)
			{
				// In the anonymous case the username and password boxes keep whatever text they
				// had.
				m_anonymousCheckBox.Checked = true;
			}
			else
			{
				m_anonymousCheckBox.Checked = false;
				m_usernameTextBox.Text = config.FtpUsername;
				m_passwordTextBox.Text = config.FtpPassword;
			}
			m_webAddressTextBox.Text = config.WebAddress;
		}

		private void SaveDistributionSettingsToPodcastConfiguration()
		{
			PodcastConfiguration config = PodcastConfiguration.Instance;
			config.PodcastFolder = m_podcastFolderTextBox.Text;
			config.FtpAddress = m_ftpAddressTextBox.Text;
			config.Port = GetDistributionPortUserInterface();
			if (m_anonymousCheckBox.Checked)
			{
				// Anonymous mode stores empty strings for both credentials, so any typed username
				// or password is discarded.
				config.AnonymousUser = true;
				config.FtpUsername = "";
				config.FtpPassword = "";
			}
			else
			{
				config.AnonymousUser = false;
				config.FtpUsername = m_usernameTextBox.Text;
				config.FtpPassword = m_passwordTextBox.Text;
			}
			config.WebAddress = m_webAddressTextBox.Text;
		}

		private void ResetDistributionSettingsFromPodcastConfiguration()
		{
			LoadDistributionSettingsFromPodcastConfiguration();
		}

		private DistributionSettings GetDistributionUserInterface()
		{
			DistributionSettings settings = new DistributionSettings();
			settings.FtpAddress = m_ftpAddressTextBox.Text;
			settings.Port = GetDistributionPortUserInterface();
			settings.Anonymous = m_anonymousCheckBox.Checked;
			// When anonymous, Username and Password keep the defaults of a new
			// DistributionSettings.
			if (!settings.Anonymous)
			{
				settings.Username = m_usernameTextBox.Text;
				settings.Password = m_passwordTextBox.Text;
			}
			settings.PodcastFolder = m_podcastFolderTextBox.Text;
			settings.WebAddress = m_webAddressTextBox.Text;
			return settings;
		}

		/// <summary>
		/// Falls back to 21 when the text can't be parsed. For example, "" or "abc" gives 21
		/// through FormatException, and "99999999999" gives 21 through OverflowException. "0"
		/// parses to 0, which ValidateDistributionSettings later rejects.
		/// </summary>
		int GetDistributionPortUserInterface()
		{
			int port = 21;
			try
			{
				port = Int32.Parse(m_portTextBox.Text);
			}
			catch (OverflowException)
			{
			}
			catch (FormatException)
			{
			}
			return port;
		}

		/// <summary>
		/// Does the reverse of GetDistributionUserInterface; credential boxes are left untouched
		/// for anonymous settings.
		/// </summary>
		private void SetDistributionUserInterface(DistributionSettings settings)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}
			m_ftpAddressTextBox.Text = settings.FtpAddress;
			m_portTextBox.Text = settings.Port.ToString();
			m_anonymousCheckBox.Checked = settings.Anonymous;
			if (!settings.Anonymous)
			{
				m_usernameTextBox.Text = settings.Username;
				m_passwordTextBox.Text = settings.Password;
			}
			m_podcastFolderTextBox.Text = settings.PodcastFolder;
			m_webAddressTextBox.Text = settings.WebAddress;
		}

		private void CheckFtpButton_Click(object sender, EventArgs e)
		{
			CheckFtp();
		}

		/// <summary>
		/// Tests a fixed built-in site rather than the user's account. The tab control is disabled
		/// until a result or the timeout enables it again. The timer starts before the call so that
		/// a call that never reports still ends in a timeout.
		/// </summary>
		private void CheckFtp()
		{
			m_checkFtpResultsLabel.Text = "";
			m_testConnectionResultsLabel.Text = "";
			m_tabControl.Enabled = false;
			TestConnectionResultDelegate checkFtpResultDelegate = CheckFtpResult;
			Trace.WriteLine("Attempting to connect to an FTP site.");
			StartCheckFtpTimeoutTimer();
			PodcastConfiguration.Instance.TestConnection("ftp.publishtest.example", 21,
															"FtpTest", "FTP_TEST_PASSWORD",
															"/", "http://www.publishtest.example/~FtpTest/",
															true, checkFtpResultDelegate);
		}

		private void CheckFtpResult(object sender, ConnectionEstablishedEventArgs connectionEstablished)
		{
			TestConnectionResultDelegate checkFtpResultDisplayDelegate = DisplayCheckFtpResult;
			// Invoke runs the display step on the UI thread and waits for it to finish.
			Invoke(checkFtpResultDisplayDelegate, new object[] {sender, connectionEstablished});
		}

		private void DisplayCheckFtpResult(object sender, ConnectionEstablishedEventArgs connectionEstablished)
		{
			// A result that arrives after the timeout has fired is dropped. Setting
			// m_connectionCompleted makes a later timer tick do nothing.
			if (!m_timedOut)
			{
				m_connectionCompleted = true;
				if (connectionEstablished.Success)
				{
					m_checkFtpResultsLabel.ForeColor = Color.Green;
					m_checkFtpResultsLabel.Text = Sr.GetString("CheckFtpAccessSucceeded");
				}
				else
				{
					Trace.WriteLine(connectionEstablished.FailureMessage);
					m_checkFtpResultsLabel.ForeColor = Color.Red;
					m_checkFtpResultsLabel.Text = Sr.GetString("CheckFtpAccessFailed");
				}
				Trace.WriteLine("Connection completed.");
				m_tabControl.Enabled = true;
			}
		}

		private void PortTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Backspace is let through without checks.
			if (e.KeyChar == 8) // Backspace
			{
				return;
			}
			if (!Char.IsNumber(e.KeyChar))
			{
				// Handled suppresses the key, so the character never reaches the box.
				e.Handled = true;
				return;
			}
			try
			{
				string portString = m_portTextBox.Text;
				if (m_portTextBox.SelectionLength > 0)
				{
					// The selected text is removed because the typed key will replace it.
					portString = portString.Remove(m_portTextBox.SelectionStart, m_portTextBox.SelectionLength);
				}
				// The candidate text appends the key at the end, whatever the caret position. For
				// example, "6553" plus "6" gives 65536, which is over 65535, so the key is refused
				// and a warning balloon is shown.
				string newPortString = string.Format("{0}{1}", portString, e.KeyChar);
				int port = Int32.Parse(newPortString);
				if (port > 65535)
				{
					e.Handled = true;
					ShowToolTip(m_portTextBox, true, ToolTipIcon.Warning,
						 Sr.GetString("PortErrorTitle"), Sr.GetString("PortGreaterThanMaxPort", 65535));
				}
				else if (port < 0)
				{
					e.Handled = true;
					ShowToolTip(m_portTextBox, true, ToolTipIcon.Warning,
						 Sr.GetString("PortErrorTitle"), Sr.GetString("PortLessThanMinPort", 0));
				}
			}
			catch (Exception)
			{
				e.Handled = true;
			}
		}

		private void ShowToolTip(IWin32Window window, bool isBalloon, string message)
		{
			ShowToolTip(window, isBalloon, ToolTipIcon.None, "", message);
		}

		/// <summary>
		/// The message stays up for 2000 ms; ShowAlways lets it show even when the form is not the
		/// active window.
		/// </summary>
		private void ShowToolTip(IWin32Window window, bool isBalloon, ToolTipIcon toolTipIcon, string title,
								 string message)
		{
			m_toolTip.IsBalloon = isBalloon;
			m_toolTip.ToolTipIcon = toolTipIcon;
			m_toolTip.ToolTipTitle = title;
			m_toolTip.ShowAlways = true;
			m_toolTip.Show("", m_portTextBox);
			m_toolTip.Active = true;
			m_toolTip.Show(message, window, 2000);
		}

		/// <summary>
		/// Keeps the credential boxes disabled while anonymous access is checked.
		/// </summary>
		private void AnonymousUserCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UpdateDistributionUserInterface();
		}

		private void BrowsePodcastFolderButton_Click(object sender, EventArgs e)
		{
			BrowsePodcastFolder();
		}

		private void TestConnectionButton_Click(object sender, EventArgs e)
		{
			TestConnection();
		}

		/// <summary>
		/// Invalid settings stop the test after ValidateDistributionSettings has shown its message.
		/// Validation may set PodcastFolder to "/" on this settings object, but not in the text
		/// box.
		/// </summary>
		private void TestConnection()
		{
			DistributionSettings settings = GetDistributionUserInterface();
			if (ValidateDistributionSettings(settings))
			{
				m_checkFtpResultsLabel.Text = "";
				m_testConnectionResultsLabel.Text = "";
				m_tabControl.Enabled = false;
				TestConnectionResultDelegate testConnectionResultDelegate = TestConnectionResult;
				Trace.WriteLine("Attempting to connect to the specified FTP site.");
				StartTestConnectionTimeoutTimer();
				// The anonymous overload takes no username or password.
				if (settings.Anonymous)
				{
					PodcastConfiguration.Instance.TestConnection(settings.FtpAddress, settings.Port,
							settings.PodcastFolder, settings.WebAddress, true, testConnectionResultDelegate);
				}
				else
				{
					PodcastConfiguration.Instance.TestConnection(settings.FtpAddress, settings.Port, settings.Username,
								 settings.Password, settings.PodcastFolder, settings.WebAddress, true,
								 testConnectionResultDelegate);
				}
			}
		}

		private void TestConnectionResult(object sender, ConnectionEstablishedEventArgs connectionEstablished)
		{
			TestConnectionResultDelegate testConnectionResultDisplayDelegate = DisplayTestConnectionResult;
			Invoke(testConnectionResultDisplayDelegate, new object[] {sender, connectionEstablished});
		}

		private void DisplayTestConnectionResult(object sender, ConnectionEstablishedEventArgs connectionEstablished)
		{
			if (!m_timedOut)
			{
				m_connectionCompleted = true;
				if (connectionEstablished.Success)
				{
					m_testConnectionResultsLabel.ForeColor = Color.Green;
					m_testConnectionResultsLabel.Text = Sr.GetString("TestFtpConnectionSucceeded");
				}
				else
				{
					Trace.WriteLine(connectionEstablished.FailureMessage);
					m_testConnectionResultsLabel.ForeColor = Color.Red;
					m_testConnectionResultsLabel.Text = string.Format(
						Sr.GetString("TestFtpConnectionFailed"),
						connectionEstablished.FailureMessage);
				}
				Trace.WriteLine("Connection completed.");
				m_tabControl.Enabled = true;
			}
		}

		/// <summary>
		/// Browses with the values currently on screen, without validating them. An invalid address
		/// surfaces as an ArgumentException from Connect. A false result from Connect returns
		/// without showing the dialog.
		/// </summary>
		void BrowsePodcastFolder()
		{
			DistributionSettings settings = GetDistributionUserInterface();
			FTPFolderBrowser folderBrowserForm = new FTPFolderBrowser(string.Empty, settings.FtpAddress,
																			  settings.Port, settings.Username,
																			  settings.Password, settings.Anonymous);
			folderBrowserForm.Log = new StreamWriter(new FtpLogStream());
			// The dialog and its log are released on every way out, the connection with them.
			try
			{
				try
				{
					if (!folderBrowserForm.Connect())
					{
						return;
					}
				}
				catch (ArgumentException)
				{
					MessageBox.Show(Sr.GetString("FtpAddressInvalid"), Sr.GetString("FTPConnectionError"),
									MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				DialogResult result = folderBrowserForm.ShowDialog(this);
				switch (result)
				{
					case DialogResult.OK:
						// Only OK copies the chosen directory into the folder box; Cancel and
						// Abort leave it as it was.
						m_podcastFolderTextBox.Text = folderBrowserForm.SelectedDirectory;
						break;
					case DialogResult.Cancel:
						break;
					case DialogResult.Abort:
						break;
				}
			}
			finally
			{
				folderBrowserForm.Dispose();
				folderBrowserForm.Log.Dispose();
			}
		}

		private bool ValidateDistributionSettings()
		{
			DistributionSettings settings = GetDistributionUserInterface();
			return ValidateDistributionSettings(settings);
		}

		/// <summary>
		/// Checks run in order and stop at the first failure, showing only that message. For
		/// example, with an empty address and an empty username, only the address error appears.
		/// The placeholder "ftp.example.com" is refused like an empty address. A bad web address
		/// shows a warning icon but still returns false.
		/// </summary>
		private bool ValidateDistributionSettings(DistributionSettings settings)
		{
			if (String.IsNullOrEmpty(settings.FtpAddress) || (settings.FtpAddress == "ftp.example.com"))
			{
				MessageBox.Show(Sr.GetString("FtpAddressInvalid"), Sr.GetString("TestConnection"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// An empty port box passes here, because it has already become 21; a typed "0" fails.
			if (settings.Port < 1)
			{
				MessageBox.Show(Sr.GetString("FtpPortInvalid"),
								Sr.GetString("TestConnection"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			if (!settings.Anonymous && String.IsNullOrEmpty(settings.Username))
			{
				MessageBox.Show(Sr.GetString("FtpUserNameInvalid"), Sr.GetString("TestConnection"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			if (!settings.Anonymous && String.IsNullOrEmpty(settings.Password))
			{
				MessageBox.Show(Sr.GetString("FtpPasswordInvalid"),
								Sr.GetString("TestConnection"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			if (!PodcastConfiguration.WebAddressValid(settings.WebAddress))
			{
				MessageBox.Show(Sr.GetString("WebAddressInvalid"),
								Sr.GetString("TestConnection"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			if (String.IsNullOrEmpty(settings.PodcastFolder))
			{
				settings.PodcastFolder = "/";
			}
			return true;
		}

		private void UpdateDistributionUserInterface()
		{
			m_usernameTextBox.Enabled = !m_anonymousCheckBox.Checked;
			m_passwordTextBox.Enabled = !m_anonymousCheckBox.Checked;
		}

		/// <summary>
		/// Using this handler means a timeout is reported in the Check FTP label.
		/// </summary>
		private void StartCheckFtpTimeoutTimer()
		{
			System.Timers.Timer timer = InitialiseTimeoutTimer();
			timer.Elapsed += CheckFtpTimeoutTimer_Elapsed;
			timer.Start();
		}

		/// <summary>
		/// Using this handler means a timeout is reported in the Test Connection label.
		/// </summary>
		private void StartTestConnectionTimeoutTimer()
		{
			System.Timers.Timer timer = InitialiseTimeoutTimer();
			timer.Elapsed += TestConnectionTimeoutTimer_Elapsed;
			timer.Start();
		}

		/// <summary>
		/// Both flags are cleared before each attempt, and only the timer of the latest attempt is
		/// heeded, so a timeout from an earlier attempt cannot count for the new one. The timer
		/// fires once (AutoReset is false) after ConnectionTimeout seconds, 60 × 1000 = 60000 ms.
		/// SynchronizingObject makes Elapsed run on the UI thread, the same thread the result
		/// handlers reach through Invoke, so the two flags and the timer field are only read and
		/// written there.
		/// </summary>
		private System.Timers.Timer InitialiseTimeoutTimer()
		{
			m_timedOut = false;
			m_connectionCompleted = false;

			System.Timers.Timer timer = new System.Timers.Timer();
			timer.AutoReset = false;
			timer.Interval = ConnectionTimeout*1000;
			timer.SynchronizingObject = this;
			m_timeoutTimer = timer;
			return timer;
		}

		/// <summary>
		/// The test connection is dropped and any error from that is only logged. The tab control
		/// is enabled again so the user is not left locked out of the form.
		/// </summary>
		void CheckFtpTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (sender == m_timeoutTimer && !m_connectionCompleted)
			{
				Trace.WriteLine("Can I FTP? has timed out!", TraceLevel.Info);
				// Setting this makes DisplayCheckFtpResult ignore a result that arrives late.
				m_timedOut = true;
				try
				{
					PodcastConfiguration.Instance.TestDisconnect("Connection timed out!");
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex, TraceLevel.Error);
				}
				m_tabControl.Enabled = true;
				m_checkFtpResultsLabel.ForeColor = Color.Red;
				m_checkFtpResultsLabel.Text = Sr.GetString("ConnectionTimeout", ConnectionTimeout);
			}
		}

		/// <summary>
		/// Same steps as CheckFtpTimeoutTimer_Elapsed, reporting in the Test Connection label
		/// instead.
		/// </summary>
		void TestConnectionTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (sender == m_timeoutTimer && !m_connectionCompleted)
			{
				Trace.WriteLine("Test Connection has timed out!", TraceLevel.Info);
				m_timedOut = true;
				try
				{
					PodcastConfiguration.Instance.TestDisconnect("Connection timed out!");
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex, TraceLevel.Error);
				}
				m_tabControl.Enabled = true;
				m_testConnectionResultsLabel.ForeColor = Color.Red;
				m_testConnectionResultsLabel.Text = Sr.GetString("ConnectionTimeout", ConnectionTimeout);
			}
		}

		#region Other Members

		private System.Windows.Forms.TabControl m_tabControl;
		private System.Windows.Forms.TabPage m_publishFtpTabPage;
		private System.Windows.Forms.TabPage m_configToolSettings;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		private TabPage m_podcastManagementTab;
		private PodcastManagement m_podcastManagement;
		private ConfigurationToolSettings m_configurationToolSettings;
		private Button m_checkFtpButton;
		private Button m_testConnectionButton;
		private TextBox m_ftpAddressTextBox;
		private TextBox m_portTextBox;
		private CheckBox m_anonymousCheckBox;
		private TextBox m_passwordTextBox;
		private TextBox m_usernameTextBox;
		private TextBox m_podcastFolderTextBox;
		private Button m_browsePodcastFolderButton;
		private TextBox m_webAddressTextBox;
		private Label m_checkFtpResultsLabel;
		private Label m_testConnectionResultsLabel;
		private ToolTip m_toolTip;
		/// <summary>
		/// Holds the one form handed out by GetInstance.
		/// </summary>
		private static ConfigurationForm m_instance;

		/// <summary>
		/// Set by OK, Cancel and a refused password so that OnFormClosing closes without prompting.
		/// </summary>
		private bool m_forceClose;
		/// <summary>
		/// Set when the timeout wins the race, so that a late result is ignored.
		/// </summary>
		private bool m_timedOut;
		/// <summary>
		/// Set when the result arrives first, so that the timer tick does nothing.
		/// </summary>
		private bool m_connectionCompleted;
		/// <summary>
		/// The timer of the latest attempt; the Elapsed handlers act only when the sender is this
		/// object.
		/// </summary>
		private System.Timers.Timer m_timeoutTimer;
		#endregion
	}
}
