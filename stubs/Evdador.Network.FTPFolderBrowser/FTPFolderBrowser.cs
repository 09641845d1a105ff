// Stand-in for the maker's Evdador.Network.FTPFolderBrowser library: a small working FTP folder
// dialog with only the members that Podium Configuration calls, talking to the server with FluentFTP.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FluentFTP;

namespace Evdador.Network.FTPFolderBrowser
{
	/// <summary>
	/// Shows the folders on an FTP server; the user opens a sub-folder or goes up, and OK returns
	/// the folder shown as SelectedDirectory.
	/// </summary>
	public class FTPFolderBrowser : Form
	{
		private readonly FtpClient m_client;
		private readonly Label m_pathLabel = new Label();
		private readonly ListBox m_folderListBox = new ListBox();
		private string m_directory;

		public FTPFolderBrowser(string startFolder, string host, int port, string username, string password,
								bool anonymous)
		{
			m_directory = String.IsNullOrEmpty(startFolder) ? "/" : startFolder;
			m_client = anonymous ? new FtpClient(host, "anonymous", "anonymous", port)
								 : new FtpClient(host, username ?? "", password ?? "", port);
			m_client.LegacyLogger = delegate(FtpTraceLevel level, string message)
			{
				if (Log != null)
				{
					Log.WriteLine(message);
					Log.Flush();
				}
			};

			Text = "Browse FTP folder";
			ClientSize = new Size(360, 320);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			m_pathLabel.SetBounds(10, 10, 340, 20);
			m_folderListBox.Name = "m_folderListBox";
			m_folderListBox.SetBounds(10, 35, 340, 240);
			m_folderListBox.DoubleClick += FolderListBox_DoubleClick;
			Button upButton = AddButton("m_upButton", "Up", 10, DialogResult.None);
			upButton.Click += UpButton_Click;
			AcceptButton = AddButton("m_okButton", "OK", 194, DialogResult.OK);
			CancelButton = AddButton("m_cancelButton", "Cancel", 275, DialogResult.Cancel);
			Controls.Add(m_pathLabel);
			Controls.Add(m_folderListBox);
		}

		/// <summary>
		/// Gets the FTP conversation.
		/// </summary>
		public StreamWriter Log { get; set; }

		/// <summary>
		/// The server path of the folder shown, such as /podcasts.
		/// </summary>
		public string SelectedDirectory
		{
			get { return m_directory; }
		}

		/// <summary>
		/// Logs in and reads the folders at the start folder. False, after telling the user why,
		/// when that fails; ArgumentException when the host is not an address.
		/// </summary>
		public bool Connect()
		{
			if (Uri.CheckHostName(m_client.Host) == UriHostNameType.Unknown)
			{
				throw new ArgumentException("Not a server address: " + m_client.Host, "host");
			}
			return ShowFolder(m_directory);
		}

		private bool ShowFolder(string directory)
		{
			List<string> folders = new List<string>();
			try
			{
				if (!m_client.IsConnected)
				{
					m_client.Connect();
				}
				foreach (FtpListItem item in m_client.GetListing(directory))
				{
					if (item.Type == FtpObjectType.Directory)
					{
						folders.Add(item.Name);
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			folders.Sort(StringComparer.OrdinalIgnoreCase);
			m_directory = directory;
			m_pathLabel.Text = directory;
			m_folderListBox.Items.Clear();
			m_folderListBox.Items.AddRange(folders.ToArray());
			return true;
		}

		private Button AddButton(string name, string text, int left, DialogResult result)
		{
			Button button = new Button();
			button.Name = name;
			button.Text = text;
			button.DialogResult = result;
			button.SetBounds(left, 285, 75, 25);
			Controls.Add(button);
			return button;
		}

		private void FolderListBox_DoubleClick(object sender, EventArgs e)
		{
			if (m_folderListBox.SelectedItem != null)
			{
				ShowFolder(m_directory.TrimEnd('/') + "/" + m_folderListBox.SelectedItem);
			}
		}

		private void UpButton_Click(object sender, EventArgs e)
		{
			string parent = m_directory.TrimEnd('/');
			int slash = parent.LastIndexOf('/');
			ShowFolder(slash <= 0 ? "/" : parent.Substring(0, slash));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_client.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
