/*
 * Checks how the configuration tool settings tab picks the folder that holds the options file. It
 * covers choosing a remembered folder in the combo box, browsing to a new one, and folders that
 * are gone. Folders opens that tab and returns the combo box. BrowseTo sets the combo box text and
 * calls the nonpublic DirectoryChanged handler in place of the folder dialog. Reload rebuilds the
 * shared instances from disk, so each check after it sees what the next start would see.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evdador.Podium.Config.Interface;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;

namespace Evdador.Podium.Config.Tests
{
	public class OptionsFolderTests
	{
		private static ComboBox Folders(ConfigurationForm form)
		{
			SelectTab(form, "m_configToolSettings");
			return Get<ComboBox>(Get<ConfigurationToolSettings>(form, "m_configurationToolSettings"), "m_ComboBoxConfigurationFileDirectory");
		}

		/// <summary>
		/// As Browse does once a folder is chosen.
		/// </summary>
		private static void BrowseTo(ConfigurationForm form, string folder)
		{
			Folders(form).Text = folder;
			// Passed no arguments, so Call looks up the parameterless overload.
			Call(Get<ConfigurationToolSettings>(form, "m_configurationToolSettings"), "DirectoryChanged");
		}

		[Fact]
		public void ChoosingAFolderLoadsItsOptionsAndHoldsAtTheNextStart()
		{
			Ui(delegate
			{
				string other = NewOptionsFolder(config => config.FtpAddress = "other.example");
				string current = NewFolder();
				// The options in other hold other.example. The saved folder then moves to the
				// empty current folder and the singletons are cleared, so the window starts on
				// current while other is remembered.
				PodcastConfiguration.Instance.ChangeSavedFolder(current);
				NewSingletons();
				ConfigurationForm form = Start();
				ComboBox folders = Folders(form);
				// current comes first and other second; Take(2) ignores any further entries.
				Assert.Equal(new[] { current, other }, folders.Items.Cast<string>().Take(2));
				// Selecting index 1 switches to other. DoEvents lets the change handlers run
				// before the checks.
				folders.SelectedIndex = 1;
				Application.DoEvents();
				Assert.Equal("other.example", Get<TextBox>(form, "m_ftpAddressTextBox").Text);
				Assert.Equal(other, folders.Text);
				Assert.Equal(other, Reload().GetConfigFileDirectory());
			});
		}

		[Fact]
		public void AFolderWithoutOptionsGetsTheCurrentOnes()
		{
			Ui(delegate
			{
				NewOptionsFolder(config => config.FtpAddress = "current.example");
				string empty = NewFolder();
				ConfigurationForm form = Start();
				// The empty folder goes to the top of the list and receives the current options,
				// which Reload then reads back.
				BrowseTo(form, empty);
				Assert.Equal(empty, Folders(form).Items[0]);
				Assert.Equal("current.example", Reload().FtpAddress);
				Assert.Equal(empty, PodcastConfiguration.Instance.GetConfigFileDirectory());
			});
		}

		[Fact]
		public void ARememberedFolderThatIsGoneIsReportedAtStart()
		{
			Ui(delegate
			{
				// Deletes the remembered folder, with its options file, before the window starts.
				Directory.Delete(NewOptionsFolder(config => { }), true);
				Assert.Equal(new[] { Text("DirectoryNotFound") }, Answering(() => Start(), Reply(DialogResult.OK)));
			});
		}

		[Fact]
		public void AFolderThatDoesNotExistIsRefused()
		{
			Ui(delegate
			{
				string current = NewOptionsFolder(config => { });
				ConfigurationForm form = Start();
				// A path under current that was never created. The refusal leaves both the combo
				// box and the saved folder at current.
				var seen = Answering(() => BrowseTo(form, Path.Combine(current, "missing")), Reply(DialogResult.OK));
				Assert.Equal(new[] { Text("DirectoryNotFound") }, seen);
				Assert.Equal(current, Folders(form).Text);
				Assert.Equal(current, Reload().GetConfigFileDirectory());
			});
		}
	}
}
