/*
 * Tests the tool-settings tab of the configuration form. Helpers select the tab and fill in the
 * two password boxes. One test checks that the publish-password box forces and locks the
 * options-password box and that the match note follows the boxes. The other checks that OK with
 * mismatched passwords returns to the tab and leaves the options file unchanged.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;

namespace Evdador.Podium.Config.Tests
{
	public class ToolSettingsTests
	{
		private static ConfigurationToolSettings ShowToolSettings(ConfigurationForm form)
		{
			SelectTab(form, "m_configToolSettings");
			return Get<ConfigurationToolSettings>(form, "m_configurationToolSettings");
		}

		private static void SetPasswords(ConfigurationToolSettings settings, string password, string confirmation)
		{
			Get<TextBox>(settings, "m_TextBoxNewPassword").Text = password;
			Get<TextBox>(settings, "m_TextboxConfirmPassword").Text = confirmation;
		}

		[Fact]
		public void PublishingForcesTheOptionsPasswordAndTheNoteFollowsTheBoxes()
		{
			Ui(delegate
			{
				NewOptionsFolder(config => { });
				ConfigurationToolSettings settings = ShowToolSettings(Start());
				CheckBox options = Get<CheckBox>(settings, "m_CheckboxPassword");
				// OnClick is called, not Checked set, so the click handling runs as it would for a
				// user.
				Call(Get<CheckBox>(settings, "m_CheckBoxPublishPassword"), "OnClick", EventArgs.Empty);
				Assert.True(options.Checked);
				Assert.False(options.Enabled);
				Label note = Get<Label>(settings, "m_passwordMatchLabel");
				// These differ by one trailing character.
				SetPasswords(settings, "secret", "secrets");
				Assert.Equal(Text("PasswordsDoNotMatch"), note.Text);
				SetPasswords(settings, "secret", "secret");
				Assert.Equal(Text("PasswordsDoMatch"), note.Text);
			});
		}

		[Fact]
		public void OkWithPasswordsThatDifferOpensTheTabAndSavesNothing()
		{
			Ui(delegate
			{
				string file = OptionsFile(NewOptionsFolder(config => { }));
				// The options file is read before the form opens so it can be compared after OK.
				string saved = File.ReadAllText(file);
				ConfigurationForm form = Start();
				ConfigurationToolSettings settings = ShowToolSettings(form);
				Call(Get<CheckBox>(settings, "m_CheckboxPassword"), "OnClick", EventArgs.Empty);
				SetPasswords(settings, "secret", "other");
				// Another tab is selected first, so the check below proves OK switched back to
				// tool settings.
				SelectTab(form, "m_publishFtpTabPage");
				Get<Button>(form, "m_okButton").PerformClick();
				Assert.Same(Get<TabPage>(form, "m_configToolSettings"), Get<TabControl>(form, "m_tabControl").SelectedTab);
				// The form is not disposed, so OK did not close it.
				Assert.False(form.IsDisposed);
				Assert.Equal(saved, File.ReadAllText(file));
			});
		}
	}
}
