/*
 * Tests listing, refreshing and sorting in the podcast management tab against the FTP server.
 * ShowPodcasts writes options for the given folder and port, starts the window and opens the tab.
 * It then waits until the refresh button is enabled or the error label stops showing the
 * retrieving text, so the listing has ended either way. Names reads the list, and Error reads the
 * error label, giving null when the label is hidden.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FluentFTP;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;

namespace Evdador.Podium.Config.Tests
{
	public class PodcastManagementTests
	{
		/// <summary>
		/// Starts on the podcast folder and opens the Podcast management tab.
		/// </summary>
		private static PodcastManagement ShowPodcasts(string podcastFolder, int port = FtpPort)
		{
			NewOptionsFolder(config => { UseServer(config, podcastFolder); config.Port = port; });
			ConfigurationForm form = Start();
			SelectTab(form, "m_podcastManagementTab");
			PodcastManagement panel = Get<PodcastManagement>(form, "m_podcastManagement");
			WaitFor(() => Get<Button>(panel, "m_refreshListButton").Enabled || Get<Label>(panel, "m_errorLabel").Text != Text("FtpRetrieveMessage"));
			return panel;
		}

		private static string[] Names(PodcastManagement panel)
		{
			return Harness.Names(Get<ListView>(panel, "m_podcastListView"));
		}

		private static string Error(PodcastManagement panel)
		{
			Label error = Get<Label>(panel, "m_errorLabel");
			return error.Visible ? error.Text : null;
		}

		[Fact]
		public void ListsThePodcastFoldersWithTheirDates()
		{
			Ui(delegate
			{
				// beta is uploaded first, yet the list must show alpha first.
				PodcastManagement panel = ShowPodcasts(NewPodcastFolder("beta", "alpha"));
				Assert.Equal(new[] { "alpha", "beta" }, Names(panel));
				ListViewItem item = Get<ListView>(panel, "m_podcastListView").Items[0];
				// The date column keeps the DateTime in Tag and shows its short date. The folder
				// was made moments ago, so its date falls within one day of now.
				Assert.True(Math.Abs((DateTime.Now - (DateTime)item.SubItems[1].Tag).TotalDays) < 1);
				Assert.Equal(((DateTime)item.SubItems[1].Tag).ToShortDateString(), item.SubItems[1].Text);
				Assert.Null(Error(panel));
				Assert.True(Get<Button>(panel, "m_deletePodcastButton").Enabled);
			});
		}

		[Fact]
		public void AnEmptyFolderShowsTheNoPodcastRow()
		{
			Ui(delegate
			{
				PodcastManagement panel = ShowPodcasts(NewPodcastFolder());
				// An empty folder gives a single placeholder row with the NoPodcast text, and
				// delete stays disabled.
				Assert.Equal(new[] { Text("NoPodcast") }, Names(panel));
				Assert.False(Get<Button>(panel, "m_deletePodcastButton").Enabled);
			});
		}

		[Fact]
		public void AMissingSettingIsNamed()
		{
			Ui(delegate
			{
				// An empty podcast folder is reported as the MissingSetting message, filled with
				// the PodcastFolder text.
				PodcastManagement panel = ShowPodcasts("");
				Assert.Equal(Text("MissingSetting", Text("PodcastFolder")), Error(panel));
			});
		}

		[Fact]
		public void AServerThatIsDownShowsTheFailure()
		{
			Ui(delegate
			{
				// Port 1 on the loopback host is expected to refuse the connection; the failure
				// text is a prefix, and the list stays empty.
				PodcastManagement panel = ShowPodcasts("/", 1);
				Assert.StartsWith(Text("PodcastListError"), Error(panel));
				Assert.Empty(Names(panel));
			});
		}

		[Fact]
		public void RefreshListsAgain()
		{
			Ui(delegate
			{
				string folder = NewPodcastFolder("alpha");
				PodcastManagement panel = ShowPodcasts(folder);
				// Adds beta on the server after the first listing, so only a refresh can show it.
				using (FtpClient client = Ftp())
				{
					client.CreateDirectory(folder + "/beta");
				}
				Get<Button>(panel, "m_refreshListButton").PerformClick();
				// Waits for the second row to appear instead of asserting right after the click.
				WaitFor(() => Names(panel).Length == 2);
				Assert.Equal(new[] { "alpha", "beta" }, Names(panel));
			});
		}

		[Fact]
		public void ColumnClicksSortByNameAndDate()
		{
			Ui(delegate
			{
				string folder = NewPodcastFolder("b-old");
				// Sleeps just over a second so that the two folders get different times.
				Thread.Sleep(1100);
				using (FtpClient client = Ftp())
				{
					client.CreateDirectory(folder + "/a-new");
				}
				PodcastManagement panel = ShowPodcasts(folder);
				ListView list = Get<ListView>(panel, "m_podcastListView");
				// Traced: the first click on the name column gives b-old then a-new, and the
				// second gives a-new then b-old. The first click on the date column puts the newer
				// a-new first, and the second puts b-old first.
				panel.PodcastListView_ColumnClick(list, new ColumnClickEventArgs(0));
				Assert.Equal(new[] { "b-old", "a-new" }, Names(panel));
				panel.PodcastListView_ColumnClick(list, new ColumnClickEventArgs(0));
				Assert.Equal(new[] { "a-new", "b-old" }, Names(panel));
				panel.PodcastListView_ColumnClick(list, new ColumnClickEventArgs(1));
				Assert.Equal(new[] { "a-new", "b-old" }, Names(panel));
				panel.PodcastListView_ColumnClick(list, new ColumnClickEventArgs(1));
				Assert.Equal(new[] { "b-old", "a-new" }, Names(panel));
			});
		}
	}
}
