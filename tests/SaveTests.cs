/*
 * Checks saving and closing: OK writing all three tabs, the password prompt on a first save with
 * no options file, Cancel, the unsaved-changes prompt, and a read-only options file. Each test
 * writes or deletes the options file with NewOptionsFolder and drives the window. It then reads
 * the file back through Reload or File to see what reached disk.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Evdador.Podium.Config.Interface;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;

namespace Evdador.Podium.Config.Tests
{
	public class SaveTests
	{
		[Fact]
		public void OkSavesAllThreeTabsForTheNextStart()
		{
			Ui(delegate
			{
				NewOptionsFolder(options => { });
				ConfigurationForm form = Start();
				Get<TextBox>(form, "m_ftpAddressTextBox").Text = "ftp.example.org";
				Get<TextBox>(form, "m_portTextBox").Text = "2100";
				Get<TextBox>(form, "m_usernameTextBox").Text = "user";
				Get<TextBox>(form, "m_passwordTextBox").Text = "ftp secret";
				Get<TextBox>(form, "m_podcastFolderTextBox").Text = "/shows";
				Get<TextBox>(form, "m_webAddressTextBox").Text = "https://example.org/shows/";
				SelectTab(form, "m_podcastManagementTab");
				Get<TextBox>(Get<PodcastManagement>(form, "m_podcastManagement"), "m_copyrightTextBox").Text = "(c) us";
				SelectTab(form, "m_configToolSettings");
				ConfigurationToolSettings settings = Get<ConfigurationToolSettings>(form, "m_configurationToolSettings");
				// OnClick is invoked instead of setting Checked, so the checkbox's click handling
				// runs. Afterwards both PasswordChecking and PublishPasswordChecking are expected
				// to be true.
				Call(Get<CheckBox>(settings, "m_CheckBoxPublishPassword"), "OnClick", EventArgs.Empty);
				Get<TextBox>(settings, "m_TextBoxNewPassword").Text = "secret";
				Get<TextBox>(settings, "m_TextboxConfirmPassword").Text = "secret";
				Get<Button>(form, "m_okButton").PerformClick();
				Assert.True(form.IsDisposed);
				PodcastConfiguration config = Reload();
				// Port is compared as the int 2100, so the port box text must be stored as a
				// number.
				Assert.Equal(new object[] { "ftp.example.org", 2100, "user", "ftp secret", "/shows", "https://example.org/shows/", "(c) us", true, true, "secret" },
					new object[] { config.FtpAddress, config.Port, config.FtpUsername, config.FtpPassword, config.PodcastFolder, config.WebAddress,
								   config.Copyright, config.PasswordChecking, config.PublishPasswordChecking, config.Password });
			});
		}

		[Theory]
		[InlineData(DialogResult.Yes)]
		[InlineData(DialogResult.No)]
		public void FirstSaveWithoutAnOptionsFileAsksForAPassword(DialogResult answer)
		{
			Ui(delegate
			{
				// A null setup leaves no options file, so this OK is a first save.
				string file = OptionsFile(NewOptionsFolder(null));
				ConfigurationForm form = Start();
				// Visits the tool settings tab and returns to publish. The check after a Yes
				// answer then shows that the form selected that tab itself.
				SelectTab(form, "m_configToolSettings");
				SelectTab(form, "m_publishFtpTabPage");
				Button ok = Get<Button>(form, "m_okButton");
				var seen = Answering(() => ok.PerformClick(), Reply(answer));
				Assert.Equal(new[] { Text("FormClosingPromptPasswordSet") }, seen);
				// No saves the file and closes the window. Yes writes nothing and moves to the
				// tool settings tab, where a second OK saves.
				Assert.Equal(answer == DialogResult.No, File.Exists(file));
				if (answer == DialogResult.Yes)
				{
					Assert.Same(Get<TabPage>(form, "m_configToolSettings"), Get<TabControl>(form, "m_tabControl").SelectedTab);
					ok.PerformClick();
					Assert.True(File.Exists(file));
				}
				Assert.True(form.IsDisposed);
			});
		}

		[Fact]
		public void CancelClosesWithoutSaving()
		{
			Ui(delegate
			{
				string file = OptionsFile(NewOptionsFolder(config => { }));
				// The file text before the edit, which Cancel must leave unchanged.
				string saved = File.ReadAllText(file);
				ConfigurationForm form = Start();
				Get<TextBox>(form, "m_ftpAddressTextBox").Text = "ftp.example.org";
				Get<Button>(form, "m_cancelButton").PerformClick();
				Assert.True(form.IsDisposed);
				Assert.Equal(saved, File.ReadAllText(file));
			});
		}

		[Theory]
		[InlineData(DialogResult.Yes, "ftp.example.org", true)]
		[InlineData(DialogResult.No, "", true)]
		[InlineData(DialogResult.Cancel, "", false)]
		public void ClosingWithChangesAsksToSave(DialogResult answer, string saved, bool closed)
		{
			Ui(delegate
			{
				NewOptionsFolder(config => { });
				ConfigurationForm form = Start();
				Get<TextBox>(form, "m_ftpAddressTextBox").Text = "ftp.example.org";
				// Traced: Yes saves ftp.example.org and closes. No closes and keeps the empty
				// saved address. Cancel keeps both the window and the file as they were.
				var seen = Answering(() => form.Close(), Reply(answer));
				Assert.Equal(new[] { Text("FormClosingWithUnsavedChangesText") }, seen);
				Assert.Equal(closed, form.IsDisposed);
				Assert.Equal(saved, Reload().FtpAddress);
			});
		}

		[Fact]
		public void AReadOnlyOptionsFileIsReported()
		{
			Ui(delegate
			{
				string file = OptionsFile(NewOptionsFolder(config => { }));
				// A read-only file gives PermissionError at start. OK then names the file through
				// ReadOnlyConfigFile and leaves the window open.
				File.SetAttributes(file, FileAttributes.ReadOnly);
				ConfigurationForm form = null;
				Assert.Equal(new[] { Text("PermissionError") }, Answering(() => form = Start(), Reply(DialogResult.OK)));
				var seen = Answering(() => Get<Button>(form, "m_okButton").PerformClick(), Reply(DialogResult.OK));
				Assert.Equal(new[] { Text("ReadOnlyConfigFile", file) }, seen);
				Assert.False(form.IsDisposed);
			});
		}
	}
}
