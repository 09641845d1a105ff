/*
 * Tests the podcast management tab's delete paths on the UI thread through Harness. Each test puts
 * podcast folders on the FTP server, points a fresh options file at them with UseServer, starts
 * the window and selects rows in the list. ShowPodcasts must come before Select, because it opens
 * the tab and waits until the list can be used. After a delete, each test waits for the list to
 * reach its expected rows and be enabled. It then checks the list and, where it asserts so, the
 * server listing read by OnServer.
 */
using System.Linq;
using System.Windows.Forms;
using FluentFTP;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;

namespace Evdador.Podium.Config.Tests
{
	public class DeleteTests
	{
		private static PodcastManagement ShowPodcasts(ConfigurationForm form)
		{
			SelectTab(form, "m_podcastManagementTab");
			PodcastManagement panel = Get<PodcastManagement>(form, "m_podcastManagement");
			// Waits, up to Harness's 30 s limit, for the delete button to be enabled, which marks
			// a loaded list. An empty folder keeps the button disabled, so this helper fits only
			// folders that hold podcasts.
			WaitFor(() => Get<Button>(panel, "m_deletePodcastButton").Enabled);
			return panel;
		}

		private static ListView Select(PodcastManagement panel, params string[] names)
		{
			ListView list = Get<ListView>(panel, "m_podcastListView");
			foreach (ListViewItem item in list.Items)
			{
				// Sets Selected on every row, so any row that is not named is deselected. A name
				// that matches no row is ignored.
				item.Selected = names.Contains(item.Text);
			}
			return list;
		}

		private static string[] OnServer(string folder)
		{
			using (FtpClient client = Ftp())
			{
				// Opens a new connection for each call and disposes it on return. The names are
				// sorted so that the assertions do not depend on the order the server lists them
				// in.
				return client.GetListing(folder).Select(item => item.Name).OrderBy(name => name).ToArray();
			}
		}

		[Fact]
		public void DeleteButtonRemovesTheSelectedPodcasts()
		{
			Ui(delegate
			{
				string folder = NewPodcastFolder("Show", "Show Two", "mike");
				NewOptionsFolder(config => UseServer(config, folder));
				PodcastManagement panel = ShowPodcasts(Start());
				// "Show" is part of the deleted path of "Show Two": only the deleted rows leave.
				ListView list = Select(panel, "Show Two", "mike");
				Get<Button>(panel, "m_deletePodcastButton").PerformClick();
				// Waits for one row and an enabled list together, so the checks run only once the
				// delete has finished and the list is usable again.
				WaitFor(() => list.Items.Count == 1 && list.Enabled);
				Assert.Equal(new[] { "Show" }, Names(list));
				Assert.Equal(new[] { "Show" }, OnServer(folder));
			});
		}

		[Fact]
		public void DeleteKeyRemovesThePodcastAndClosingMeanwhileAsksFirst()
		{
			Ui(delegate
			{
				string folder = NewPodcastFolder("Talk", "Talk Radio");
				NewOptionsFolder(config => UseServer(config, folder));
				ConfigurationForm form = Start();
				ListView list = Select(ShowPodcasts(form), "Talk Radio");
				// Answering runs the key press and the close request in one action, with a single
				// reply queued. The close must raise only the ConfirmQuitWhileBusy box, and
				// answering No keeps the window.
				var seen = Answering(delegate
				{
					// OnKeyDown is not public, so Call finds it from the runtime types of list and
					// the KeyEventArgs. The Delete key alone starts the removal, with no button
					// click.
					Call(Get<PodcastManagement>(form, "m_podcastManagement"), "OnKeyDown", list, new KeyEventArgs(Keys.Delete));
					form.Close();
				}, Reply(DialogResult.No));
				Assert.Equal(new[] { Text("ConfirmQuitWhileBusy") }, seen);
				WaitFor(() => list.Items.Count == 1 && list.Enabled);
				// The delete still completes after the No answer, as the checks that follow show.
				Assert.False(form.IsDisposed);
				Assert.Equal(new[] { "Talk" }, Names(list));
				Assert.Equal(new[] { "Talk" }, OnServer(folder));
			});
		}

		[Fact]
		public void AFailureIsShownAndTheListReloaded()
		{
			Ui(delegate
			{
				string folder = NewPodcastFolder("kilo", "lima");
				NewOptionsFolder(config => UseServer(config, folder));
				PodcastManagement panel = ShowPodcasts(Start());
				// Removes kilo on the server behind the window's back, so the list still shows it
				// and deleting it must fail.
				using (FtpClient client = Ftp())
				{
					client.DeleteDirectory(folder + "/kilo");
				}
				ListView list = Select(panel, "kilo");
				var seen = Answering(() => Get<Button>(panel, "m_deletePodcastButton").PerformClick(), Reply(DialogResult.OK));
				Assert.Single(seen);
				// The message is formatted with kilo and an empty second argument, then trimmed
				// and used as a prefix of the shown text. The rest of the text is not checked.
				Assert.StartsWith(Text("PodcastDeleteError", "kilo", "").Trim(), seen[0]);
				// After the failure the list is reloaded from the server, where only lima is left.
				WaitFor(() => list.Enabled && Names(list).SequenceEqual(new[] { "lima" }));
			});
		}
	}
}
