using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Evdador.Podium.Config.Interface;
using System.Drawing;

namespace Evdador.Podium.Config
{
	/// <summary>
	/// This user control handles the podcast management activity in the configuration manager
	/// </summary>
	public class PodcastManagement : UserControl
	{
		#region Private Variables
		private IContainer components;
		private ListView m_podcastListView;
		private ColumnHeader m_podcastNameColumnHeader;
		private ColumnHeader m_modifiedDateColumnHeader;
		private Button m_deletePodcastButton;
		private Label m_SpaceAvailableLabel;
		private TextBox m_websiteLinkTextBox;
		private Label m_webSiteUrlLabel;
		private TextBox m_copyrightTextBox;
		private Label m_copyrightLabel;
		private Button m_refreshListButton;
		private Label m_errorLabel;
		/// <summary>
		/// Has the podcast manager loaded its settings? This flag prevents
		/// saving settings before they have been loaded
		/// </summary>
		private bool m_bSettingsLoaded;
		/// <summary>
		/// Are we currently retrieving the podcast list from the server? Used by the 
		/// worker thread and main thread to synchronize access and updates
		/// </summary>
		private bool m_retrievingPodcastList;
		#endregion

		#region Constructor / Destructor
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_podcastListView = new System.Windows.Forms.ListView();
			this.m_podcastNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_modifiedDateColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.m_deletePodcastButton = new System.Windows.Forms.Button();
			this.m_SpaceAvailableLabel = new System.Windows.Forms.Label();
			this.m_websiteLinkTextBox = new System.Windows.Forms.TextBox();
			this.m_webSiteUrlLabel = new System.Windows.Forms.Label();
			this.m_copyrightTextBox = new System.Windows.Forms.TextBox();
			this.m_copyrightLabel = new System.Windows.Forms.Label();
			this.m_refreshListButton = new System.Windows.Forms.Button();
			this.m_errorLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_podcastListView
			// 
			this.m_podcastListView.AutoArrange = false;
			this.m_podcastListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_podcastNameColumnHeader,
            this.m_modifiedDateColumnHeader});
			this.m_podcastListView.Enabled = false;
			this.m_podcastListView.FullRowSelect = true;
			this.m_podcastListView.GridLines = true;
			this.m_podcastListView.Location = new System.Drawing.Point(14, 18);
			this.m_podcastListView.Name = "m_podcastListView";
			this.m_podcastListView.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.m_podcastListView.Size = new System.Drawing.Size(615, 283);
			this.m_podcastListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.m_podcastListView.TabIndex = 0;
			this.m_podcastListView.UseCompatibleStateImageBehavior = false;
			this.m_podcastListView.View = System.Windows.Forms.View.Details;
			this.m_podcastListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
			// 
			// m_podcastNameColumnHeader
			// 
			this.m_podcastNameColumnHeader.Text = "Podcast name";
			this.m_podcastNameColumnHeader.Width = 379;
			// 
			// m_modifiedDateColumnHeader
			// 
			this.m_modifiedDateColumnHeader.Text = "Last modified";
			this.m_modifiedDateColumnHeader.Width = 229;
			// 
			// m_deletePodcastButton
			// 
			this.m_deletePodcastButton.Enabled = false;
			this.m_deletePodcastButton.Location = new System.Drawing.Point(335, 307);
			this.m_deletePodcastButton.Name = "m_deletePodcastButton";
			this.m_deletePodcastButton.Size = new System.Drawing.Size(194, 27);
			this.m_deletePodcastButton.TabIndex = 1;
			this.m_deletePodcastButton.Text = "Delete";
			this.m_deletePodcastButton.UseVisualStyleBackColor = true;
			this.m_deletePodcastButton.Click += new System.EventHandler(this.OnDeletePodcast);
			// 
			// m_SpaceAvailableLabel
			// 
			// Not AutoSize: under Mono an empty label that sizes itself hides m_errorLabel.
			this.m_SpaceAvailableLabel.AutoSize = false;
			this.m_SpaceAvailableLabel.Location = new System.Drawing.Point(426, 18);
			this.m_SpaceAvailableLabel.Name = "m_SpaceAvailableLabel";
			this.m_SpaceAvailableLabel.Size = new System.Drawing.Size(0, 13);
			this.m_SpaceAvailableLabel.TabIndex = 5;
			// 
			// m_websiteLinkTextBox
			// 
			this.m_websiteLinkTextBox.Location = new System.Drawing.Point(205, 398);
			this.m_websiteLinkTextBox.Name = "m_websiteLinkTextBox";
			this.m_websiteLinkTextBox.Size = new System.Drawing.Size(429, 20);
			this.m_websiteLinkTextBox.TabIndex = 13;
			this.m_websiteLinkTextBox.Visible = false;
			// 
			// m_webSiteUrlLabel
			// 
			this.m_webSiteUrlLabel.AutoSize = true;
			this.m_webSiteUrlLabel.Location = new System.Drawing.Point(10, 392);
			this.m_webSiteUrlLabel.MaximumSize = new System.Drawing.Size(185, 26);
			this.m_webSiteUrlLabel.Name = "m_webSiteUrlLabel";
			this.m_webSiteUrlLabel.Size = new System.Drawing.Size(181, 26);
			this.m_webSiteUrlLabel.TabIndex = 12;
			this.m_webSiteUrlLabel.Text = "A URL link to a webpage containing details about your Podcast(s)";
			this.m_webSiteUrlLabel.Visible = false;
			// 
			// m_copyrightTextBox
			// 
			this.m_copyrightTextBox.Location = new System.Drawing.Point(166, 358);
			this.m_copyrightTextBox.Name = "m_copyrightTextBox";
			this.m_copyrightTextBox.Size = new System.Drawing.Size(429, 20);
			this.m_copyrightTextBox.TabIndex = 11;
			this.m_copyrightTextBox.Visible = false;
			// 
			// m_copyrightLabel
			// 
			this.m_copyrightLabel.AutoSize = true;
			this.m_copyrightLabel.Location = new System.Drawing.Point(26, 365);
			this.m_copyrightLabel.Name = "m_copyrightLabel";
			this.m_copyrightLabel.Size = new System.Drawing.Size(102, 13);
			this.m_copyrightLabel.TabIndex = 10;
			this.m_copyrightLabel.Text = "Copyright Statement";
			this.m_copyrightLabel.Visible = false;
			// 
			// m_refreshListButton
			// 
			this.m_refreshListButton.Enabled = false;
			this.m_refreshListButton.Location = new System.Drawing.Point(105, 307);
			this.m_refreshListButton.Name = "m_refreshListButton";
			this.m_refreshListButton.Size = new System.Drawing.Size(194, 27);
			this.m_refreshListButton.TabIndex = 14;
			this.m_refreshListButton.Text = "Refresh";
			this.m_refreshListButton.UseVisualStyleBackColor = true;
			this.m_refreshListButton.Click += new System.EventHandler(this.OnClick);
			// 
			// m_errorLabel
			// 
			this.m_errorLabel.AutoSize = true;
			this.m_errorLabel.BackColor = System.Drawing.SystemColors.Control;
			this.m_errorLabel.Location = new System.Drawing.Point(20, 53);
			this.m_errorLabel.MaximumSize = new System.Drawing.Size(183, 0);
			this.m_errorLabel.Name = "m_errorLabel";
			this.m_errorLabel.Size = new System.Drawing.Size(153, 13);
			this.m_errorLabel.TabIndex = 15;
			this.m_errorLabel.Text = "Waiting for podcast information";
			// 
			// PodcastManagement
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_errorLabel);
			this.Controls.Add(this.m_refreshListButton);
			this.Controls.Add(this.m_websiteLinkTextBox);
			this.Controls.Add(this.m_webSiteUrlLabel);
			this.Controls.Add(this.m_copyrightTextBox);
			this.Controls.Add(this.m_copyrightLabel);
			this.Controls.Add(this.m_SpaceAvailableLabel);
			this.Controls.Add(this.m_deletePodcastButton);
			this.Controls.Add(this.m_podcastListView);
			this.Name = "PodcastManagement";
			this.Size = new System.Drawing.Size(647, 346);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Is this class currently busy doing something? If so,
		/// we need to prevent the user from closing the configuration
		/// manager!
		/// </summary>
		public bool Busy
		{
			get
			{
				return PodcastConfiguration.Instance.Busy;
			}
		}

		/// <summary>
		/// Get the reason we are busy
		/// </summary>
		public string BusyReason
		{
			get
			{
				return PodcastConfiguration.Instance.BusyReason;
			}
		}
		#endregion

		private static object m_lock;

		/// <summary>
		/// Created on first use. CompareExchange keeps only the first object stored, so threads
		/// racing here all end up locking the same instance. It is static, so every
		/// PodcastManagement shares it.
		/// </summary>
		protected static object Lock
		{
			get
			{
				if (m_lock == null)
				{
					object newLock = new object();
					Interlocked.CompareExchange(ref m_lock, newLock, null);
				}
				return m_lock;
			}
		}

		#region Constructor / Destructor
		public PodcastManagement()
		{
			InitializeComponent();
			m_podcastListView.ColumnClick += PodcastListView_ColumnClick;
		}
		#endregion

		#region Control Overrides
		/// <summary>
		/// Load the podcast settings when the control loads
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			LoadPodcasts();
		}
		#endregion

		#region Private Functions
		/// <summary>
		/// Load podcast configs
		/// </summary>
		private void LoadPodcasts()
		{
			PodcastConfiguration podcast = PodcastConfiguration.GetInstance();
			
			m_copyrightTextBox.Text = podcast.Copyright;
			m_websiteLinkTextBox.Text = podcast.Link;

			m_bSettingsLoaded = true;
		}

		/// <summary>
		/// Initiate a retrieval of the podcast based on the parameters that are currently
		/// set
		/// </summary>
		private void RetrievePodcastList()
		{
			PodcastConfiguration podcast;
			try
			{
				// Grab our podcast configuration singleton
				podcast = PodcastConfiguration.GetInstance();

				// Each control update below goes through Invoke when the method runs off the UI
				// thread, and is done directly otherwise.
				if (m_podcastListView.InvokeRequired)
				{
					m_podcastListView.Invoke(new EventHandler(delegate(object sender, EventArgs e) { m_podcastListView.Items.Clear(); }), this, EventArgs.Empty);
				}
				else
				{
					m_podcastListView.Items.Clear();
				}
				if (m_errorLabel.InvokeRequired)
				{
					m_errorLabel.Invoke(new EventHandler(delegate(object sender, EventArgs e)
					{
						m_errorLabel.Text = Sr.GetString("FtpRetrieveMessage");
						m_errorLabel.Visible = true;
					}), this, EventArgs.Empty);
				}
				else
				{
					m_errorLabel.Text = Sr.GetString("FtpRetrieveMessage");
					m_errorLabel.Visible = true;
				}

				if (m_SpaceAvailableLabel.InvokeRequired)
				{
					m_SpaceAvailableLabel.Invoke(new EventHandler(delegate(object sender, EventArgs e) { m_SpaceAvailableLabel.Text = ""; }), this, EventArgs.Empty);
				}
				else
				{
					m_SpaceAvailableLabel.Text = "";
				}

				// The list, refresh and delete stay disabled until ListPodcast runs with the
				// result.
				DisableUI();

				// Setup our delegate to handle the result coming back
				PodcastListDelegate listPodcasts = new PodcastListDelegate(ListPodcastsResult);

				// Execute the query
				podcast.GetPodcastList(listPodcasts);
			}
			catch (MissingSettingException missingEx)
			{
				string error;
				// Each missing connection setting fills the shared "MissingSetting" format with
				// its own label. Any other value shows the general list error.
				switch (missingEx.MissingSetting)
				{
					case MissingSetting.Address:
						error = String.Format(Sr.GetString("MissingSetting"), Sr.GetString("FtpAddress"));
						break;
					case MissingSetting.Username:
						error = String.Format(Sr.GetString("MissingSetting"), Sr.GetString("FtpUsername"));
						break;
					case MissingSetting.Password:
						error = String.Format(Sr.GetString("MissingSetting"), Sr.GetString("FtpPassword"));
						break;
					case MissingSetting.Port:
						error = String.Format(Sr.GetString("MissingSetting"), Sr.GetString("FtpPort"));
						break;
					case MissingSetting.PodcastDir:
						error = string.Format(Sr.GetString("MissingSetting"), Sr.GetString("PodcastFolder"));
						break;
					default:
						error = Sr.GetString("PodcastListError");
						break;

				}
				m_podcastListView.Items.Clear();
				m_errorLabel.Text = error;
				m_errorLabel.Visible = true;

				// Clearing the flag here lets a later Refresh or visibility change try again.
				// Without it, RetrieveList would refuse every further retrieval.
				lock (Lock)
				{
					m_retrievingPodcastList = false;
				}
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// The list is fetched again each time the panel is shown.
			if (this.Visible)
				RetrieveList();

			base.OnVisibleChanged(e);
		}

		private void RetrieveList()
		{
			bool bNoRetrieve = false;
			lock (Lock)
			{
				bNoRetrieve = m_retrievingPodcastList;
			}
			// m_retrievingPodcastList stays true until ListPodcast or the missing-setting handler
			// clears it. Until then, repeated Refresh clicks and visibility changes do not start
			// another retrieval.
			if (!bNoRetrieve)
			{
				lock (Lock)
				{
					m_retrievingPodcastList = true;
				}
				RetrievePodcastList();
			}
		}

		/// <summary>
		/// Reset everything
		/// </summary>
		public void Reset()
		{
			// Settings are always reloaded. The list is only fetched while the panel is shown;
			// otherwise the next visibility change fetches it.
			LoadPodcasts();
			if (this.Visible)
				RetrieveList();
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Delete the podcast that is currently highlighted
		/// </summary>
		private void OnDeletePodcast(Object sender, EventArgs e)
		{
			DeletePodcasts();
		}

		private void DeletePodcasts()
		{
			// Clicked delete, but no podcasts are selected
			if (m_podcastListView.SelectedIndices.Count == 0)
			{
				MessageBox.Show(Sr.GetString("PodcastDelete"));
				return;
			}

			// Grab our podcast configuration singleton
			PodcastConfiguration podcast = PodcastConfiguration.GetInstance();

			// Populate a list of podcasts to delete
			List<string> podcastsToDelete = new List<string>();
			// The names are copied out of the selection before the UI is disabled and the deletion
			// starts.
			foreach (int i in m_podcastListView.SelectedIndices)
			{
				podcastsToDelete.Add(m_podcastListView.Items[i].Text);
			}

			DisableUI();

			// Hook the delete result event
			podcast.PodcastDeletionStatus += new DeletePodcastEventHandler(OnDeletePodcastResult);
			// The result handler is hooked just above, so events raised during this call reach it.
			// OnDeletePodcastResult unhooks it once the cycle completes or a failure is reported.
			podcast.DeletePodcast(podcastsToDelete);
		}

		/// <summary>
		/// Callback called after attempting to delete a podcast
		/// </summary>
		private void OnDeletePodcastResult(object sender, DeletePodcastEventArgs deletePodcast)
		{
			// One deletion can raise several events: one per removed podcast with PodcastPath set,
			// then one with CycleComplete.
			if (deletePodcast.Succeeded)
			{
				// If the PodcastPath is set, a single podcast has been deleted. We just need to remove the podcast
				// from the list, and continue
				if (!String.IsNullOrEmpty(deletePodcast.PodcastPath))
				{
					// Invoke runs the removal on the UI thread and waits for it.
					m_podcastListView.Invoke(new EventHandler(delegate(object s, EventArgs e)
					{
						// Remove items not using an iterator (this can cause problems)
						for (int i = 0; i < m_podcastListView.Items.Count; i++)
						{
							// The item whose name is the last part of the deleted path is removed.
							if (deletePodcast.PodcastPath.Substring(deletePodcast.PodcastPath.LastIndexOf('/') + 1) == m_podcastListView.Items[i].Text)
							{
								m_podcastListView.Items.RemoveAt(i);
								break;
							}
						}
					}), this, EventArgs.Empty);
					// The handler stays hooked here, waiting for the event that ends the cycle.
					return;
				}

				// A success with neither a path nor CycleComplete changes nothing.
				if (deletePodcast.CycleComplete)
				{
					// Grab our podcast configuration singleton
					PodcastConfiguration podcast = PodcastConfiguration.GetInstance();
					// A new delegate instance unhooks the existing one, because delegates compare
					// equal by target and method.
					podcast.PodcastDeletionStatus -= new DeletePodcastEventHandler(OnDeletePodcastResult);
					// Mend our UI
					EnableUI();
				}
			}
			else
			{
				MessageBox.Show(deletePodcast.Message, Sr.GetString("PodcastDeleteError"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// Grab our podcast configuration singleton
				PodcastConfiguration podcast = PodcastConfiguration.GetInstance();
				podcast.PodcastDeletionStatus -= new DeletePodcastEventHandler(OnDeletePodcastResult);
				// Mend our UI
				EnableUI();
				// The list is fetched again so it shows what is left on the server after the
				// failure, on the UI thread as the removal above.
				m_podcastListView.Invoke(new EventHandler(delegate(object s, EventArgs e) { Reset(); }), this, EventArgs.Empty);
			}
		}

		private void DisableUI()
		{
			if (m_podcastListView.InvokeRequired)
			{
				m_podcastListView.Invoke(new EventHandler(delegate(object sender, EventArgs e) { m_podcastListView.Enabled = false; }), this, EventArgs.Empty);
			}
			else
			{
				m_podcastListView.Enabled = false;
			}
			if (m_refreshListButton.InvokeRequired)
			{
				m_refreshListButton.Invoke(new EventHandler(delegate(object sender, EventArgs e) { m_refreshListButton.Enabled = false; }), this, EventArgs.Empty);
			}
			else
			{
				m_refreshListButton.Enabled = false;
			}
			if (m_deletePodcastButton.InvokeRequired)
			{
				m_deletePodcastButton.Invoke(new EventHandler(delegate(object sender, EventArgs e) { m_deletePodcastButton.Enabled = false; }), this, EventArgs.Empty);
			}
			else
			{
				m_deletePodcastButton.Enabled = false;
			}
		}

		private void EnableUI()
		{
			if (m_podcastListView.InvokeRequired)
			{
				m_podcastListView.Invoke(new EventHandler(delegate(object sender, EventArgs e) { m_podcastListView.Enabled = true; }), this, EventArgs.Empty);
			}
			else
			{
				m_podcastListView.Enabled = true;
			}
			if (m_refreshListButton.InvokeRequired)
			{
				m_refreshListButton.Invoke(new EventHandler(delegate(object sender, EventArgs e) { m_refreshListButton.Enabled = true; }), this, EventArgs.Empty);
			}
			else
			{
				m_refreshListButton.Enabled = true;
			}
			if (m_deletePodcastButton.InvokeRequired)
			{
				m_deletePodcastButton.Invoke(new EventHandler(delegate(object sender, EventArgs e) { m_deletePodcastButton.Enabled = true; }), this, EventArgs.Empty);
			}
			else
			{
				m_deletePodcastButton.Enabled = true;
			}
		}

		/// <summary>
		/// Call to save all podcast settings
		/// </summary>
		public void OnSave()
		{
			// Don't save if we're loading
			if (m_bSettingsLoaded)
			{
				// Grab our podcast configuration singleton
				PodcastConfiguration podcast = PodcastConfiguration.GetInstance();

				podcast.Link = m_websiteLinkTextBox.Text;
				podcast.Copyright = m_copyrightTextBox.Text;
			}
		}
		/// <summary>
		/// Handles the column click for sorting
		/// </summary>
		public void PodcastListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ListView listView = sender as ListView;

			if (sender == null)
			{
				return;
			}
			// Clicks cycle None to Ascending, Ascending to Descending, and Descending back to
			// Ascending. The direction is not reset when a different column is clicked.
			if (listView.Sorting == SortOrder.None)
			{
				listView.Sorting = SortOrder.Ascending;
			}
			else if (listView.Sorting == SortOrder.Ascending)
			{
				listView.Sorting = SortOrder.Descending;
			}
			else
			{
				listView.Sorting = SortOrder.Ascending;
			}

			// Both comparers read listView.Sorting on every compare, so the direction is set
			// before the sorter. Assigning the sorter re-sorts the items.
			if (e.Column == m_modifiedDateColumnHeader.Index)
			{
				listView.ListViewItemSorter = new ListViewItemDateTimeComparer(e.Column, listView);
			}
			else if (e.Column == m_podcastNameColumnHeader.Index)
			{
				listView.ListViewItemSorter = new ListViewItemAlphabeticComparer(e.Column, listView);
			}
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// If key is Delete key then delete selected item.
			if (e.KeyCode == Keys.Delete)
			{
				DeletePodcasts();
			}
		}
		private void OnMaxSizeChanged(object sender, EventArgs e)
		{
			OnSave();
		}
		#endregion

		#region Retrieving the podcast list
		/// <summary>
		/// This is the code that is called after our podcast processing has completed
		/// </summary>
		private delegate void ListPodcastsDelegate(ListPodcastsEventArgs e);
		/// <summary>
		/// Runs on the UI thread through the Invoke in ListPodcastsResult.
		/// </summary>
		private void ListPodcast(ListPodcastsEventArgs listPodcasts)
		{
			m_podcastListView.Items.Clear();
			if (listPodcasts.Succeeded)
			{
				IEnumerator podcastList = listPodcasts.PodcastList;

				if (podcastList != null)
				{
					while (podcastList.MoveNext())
					{
						PodcastDetails podcast = (PodcastDetails)podcastList.Current;
						ListViewItem podcastItem = new ListViewItem(podcast.PodcastName, 0);
						// The cell shows the short date, while the Tag keeps the full DateTime
						// that ListViewItemDateTimeComparer sorts on.
						podcastItem.SubItems.Add(podcast.LastModified.ToShortDateString());
						podcastItem.SubItems[m_modifiedDateColumnHeader.Index].Tag = podcast.LastModified;
						m_podcastListView.Items.Add(podcastItem);
					}
				}
				// The list and delete button are enabled only for real entries. The "NoPodcast"
				// placeholder row leaves them disabled, so it cannot be selected for deletion.
				if (m_podcastListView.Items.Count > 0)
				{
					m_podcastListView.Enabled = true;
					m_deletePodcastButton.Enabled = true;
				}
				else
				{
					ListViewItem podcastItem = new ListViewItem(Sr.GetString("NoPodcast"), 0);
					m_podcastListView.Items.Add(podcastItem);
				}
				m_errorLabel.Visible = false;
			}
			else
			{
				m_errorLabel.Text = listPodcasts.FailureMessage;
				m_errorLabel.Visible = true;
				m_SpaceAvailableLabel.Text = "";
				m_SpaceAvailableLabel.ForeColor = Color.Black;
			}

			// The flag is cleared on both success and failure, so the next retrieval is allowed.
			lock (Lock)
			{
				m_retrievingPodcastList = false;
			}

			// Refresh is re-enabled whatever the outcome.
			m_refreshListButton.Enabled = true;
		}

		/// <summary>
		/// This is the event handler for our podcast retrieval code.
		/// </summary>
		private void ListPodcastsResult(object sender, ListPodcastsEventArgs e)
		{
			ListPodcastsDelegate listPodcasts = new ListPodcastsDelegate(ListPodcast);
			// Invoke blocks the calling thread until ListPodcast has finished on the UI thread.
			this.Invoke(listPodcasts, new object[] { e });
		}

		private void OnClick(object sender, EventArgs e)
		{
			RetrieveList();
		}


		#endregion
	}
}
