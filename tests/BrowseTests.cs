/*
 * UI tests of the podcast-folder browse button on the configuration form. Each test starts the
 * form with "/before" in the folder box and clicks the button. The test answers whatever form then
 * appears with a scripted action, and finally checks the folder box or the strings that Browse
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;

namespace Evdador.Podium.Config.Tests
{
	public class BrowseTests
	{
		private static ConfigurationForm StartOnServer()
		{
			NewOptionsFolder(config => UseServer(config, "/before"));
			return Start();
		}

		private static List<string> Browse(ConfigurationForm form, params Action<Form>[] answers)
		{
			// Each answer is handed to Answering, which also collects the list of strings returned
			// here.
			return Answering(() => Get<Button>(form, "m_browsePodcastFolderButton").PerformClick(), answers);
		}

		[Fact]
		public void OkPutsTheOpenedFolderInTheFolderBox()
		{
			Ui(delegate
			{
				string podcasts = NewPodcastFolder("show");
				ConfigurationForm form = StartOnServer();
				Browse(form, delegate(Form browser)
				{
					ListBox folders = Get<ListBox>(browser, "m_folderListBox");
					// The first character, the leading slash, is dropped so the value matches the
					// bare folder names the list box holds.
					folders.SelectedItem = podcasts.Substring(1);
					// The handler is private, so it is invoked by name rather than by a real
					// double click.
					Call(browser, "FolderListBox_DoubleClick", folders, EventArgs.Empty);
					((Button)browser.Controls["m_okButton"]).PerformClick();
				});
				Assert.Equal(podcasts, Get<TextBox>(form, "m_podcastFolderTextBox").Text);
			});
		}

		[Fact]
		public void CancelLeavesTheFolderBox()
		{
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer();
				Browse(form, browser => ((Button)browser.Controls["m_cancelButton"]).PerformClick());
				Assert.Equal("/before", Get<TextBox>(form, "m_podcastFolderTextBox").Text);
			});
		}

		[Fact]
		public void AnInvalidAddressIsRefused()
		{
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer();
				Get<TextBox>(form, "m_ftpAddressTextBox").Text = "not an address";
				// The only string returned is the invalid-address text.
				Assert.Equal(new[] { Text("FtpAddressInvalid") }, Browse(form, Reply(DialogResult.OK)));
			});
		}

		[Fact]
		public void AWrongPasswordShowsTheFailureAndNoDialog()
		{
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer();
				Get<TextBox>(form, "m_passwordTextBox").Text = "wrong";
				// A wrong password yields a single string, which is not an unexpected-error
				// report, and the folder box keeps "/before".
				var seen = Browse(form, Reply(DialogResult.OK));
				Assert.Single(seen);
				Assert.DoesNotContain("Unexpected", seen[0]);
				Assert.Equal("/before", Get<TextBox>(form, "m_podcastFolderTextBox").Text);
			});
		}
	}
}
