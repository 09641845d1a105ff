using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using FluentFTP;
using FluentFTP.Exceptions;
using Trace = Evdador.Diagnostics.Trace;

namespace Evdador.Podium.Config.Interface
{
	/// <summary>
	/// The publishing options, kept in one XML options file, and the work done with them on the
	/// FTP server. It is a single shared instance.
	/// </summary>
	public class PodcastConfiguration
	{
		const string OptionsFileName = "PodiumOptions.xml";
		const string FolderListFileName = "OptionsFolders.txt";

		private static PodcastConfiguration m_instance;

		private readonly object m_lock = new object();
		private Dictionary<string, string> m_settings = DefaultSettings();
		/// <summary>
		/// The values last loaded or saved, which SettingModified compares with and Reset returns to.
		/// </summary>
		private Dictionary<string, string> m_savedSettings = DefaultSettings();
		/// <summary>
		/// The options folders used so far, the current one first.
		/// </summary>
		private readonly List<string> m_folders = new List<string>();
		private bool m_configFileLoaded;
		private FtpClient m_testClient;
		private bool m_busy;
		private string m_busyReason;

		public event DeletePodcastEventHandler PodcastDeletionStatus;

		#region Instance

		PodcastConfiguration()
		{
			string folderList = FolderListPath;
			if (File.Exists(folderList))
			{
				foreach (string folder in File.ReadAllLines(folderList))
				{
					if (folder.Length > 0)
					{
						m_folders.Add(folder);
					}
				}
			}
			if (m_folders.Count == 0)
			{
				m_folders.Add(DefaultFolder);
			}
		}

		public static PodcastConfiguration Instance
		{
			get { return GetInstance(); }
		}

		public static PodcastConfiguration GetInstance()
		{
			if (m_instance == null)
			{
				m_instance = new PodcastConfiguration();
			}
			return m_instance;
		}

		#endregion

		#region Settings

		public string FtpAddress
		{
			get { return m_settings["FtpAddress"]; }
			set { SetValue("FtpAddress", value); }
		}

		/// <summary>
		/// 21 when unset or not a number.
		/// </summary>
		public int Port
		{
			get
			{
				int port;
				return Int32.TryParse(m_settings["Port"], out port) ? port : 21;
			}
			set { SetValue("Port", value); }
		}

		public bool AnonymousUser
		{
			get { return m_settings["AnonymousUser"] == Boolean.TrueString; }
			set { SetValue("AnonymousUser", value); }
		}

		public string FtpUsername
		{
			get { return m_settings["FtpUsername"]; }
			set { SetValue("FtpUsername", value); }
		}

		public string FtpPassword
		{
			get { return m_settings["FtpPassword"]; }
			set { SetValue("FtpPassword", value); }
		}

		public string PodcastFolder
		{
			get { return m_settings["PodcastFolder"]; }
			set { SetValue("PodcastFolder", value); }
		}

		public string WebAddress
		{
			get { return m_settings["WebAddress"]; }
			set { SetValue("WebAddress", value); }
		}

		public string Copyright
		{
			get { return m_settings["Copyright"]; }
			set { SetValue("Copyright", value); }
		}

		public string Link
		{
			get { return m_settings["Link"]; }
			set { SetValue("Link", value); }
		}

		public bool PasswordChecking
		{
			get { return m_settings["PasswordChecking"] == Boolean.TrueString; }
			set { SetValue("PasswordChecking", value); }
		}

		public bool PublishPasswordChecking
		{
			get { return m_settings["PublishPasswordChecking"] == Boolean.TrueString; }
			set { SetValue("PublishPasswordChecking", value); }
		}

		public string Password
		{
			get { return m_settings["Password"]; }
			set { SetValue("Password", value); }
		}

		/// <summary>
		/// True when a value differs from what was last loaded or saved.
		/// </summary>
		public bool SettingModified
		{
			get
			{
				foreach (KeyValuePair<string, string> setting in m_settings)
				{
					if (setting.Value != m_savedSettings[setting.Key])
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// True when the last LoadConfigurationFile read an options file.
		/// </summary>
		public bool ConfigFileLoaded
		{
			get { return m_configFileLoaded; }
		}

		public bool Busy
		{
			get { return m_busy; }
		}

		public string BusyReason
		{
			get { return m_busyReason; }
		}

		/// <summary>
		/// Returns the values to those last loaded or saved.
		/// </summary>
		public void Reset()
		{
			m_settings = new Dictionary<string, string>(m_savedSettings);
		}

		public bool Match(DistributionSettings settings)
		{
			return FtpAddress == (settings.FtpAddress ?? "") && Port == settings.Port &&
				   AnonymousUser == settings.Anonymous && FtpUsername == (settings.Username ?? "") &&
				   FtpPassword == (settings.Password ?? "") && PodcastFolder == (settings.PodcastFolder ?? "") &&
				   WebAddress == (settings.WebAddress ?? "");
		}

		public void SetConfiguration(DistributionSettings settings)
		{
			FtpAddress = settings.FtpAddress;
			Port = settings.Port;
			AnonymousUser = settings.Anonymous;
			FtpUsername = settings.Username;
			FtpPassword = settings.Password;
			PodcastFolder = settings.PodcastFolder;
			WebAddress = settings.WebAddress;
		}

		public bool CheckPassword(string password)
		{
			return password == Password;
		}

		/// <summary>
		/// True for an absolute http or https address.
		/// </summary>
		public static bool WebAddressValid(string address)
		{
			Uri uri;
			return Uri.TryCreate(address, UriKind.Absolute, out uri) &&
				   (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		private void SetValue(string name, object value)
		{
			m_settings[name] = Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static Dictionary<string, string> DefaultSettings()
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			foreach (string name in new string[] { "FtpAddress", "FtpUsername", "FtpPassword", "PodcastFolder",
												   "WebAddress", "Copyright", "Link", "Password" })
			{
				settings[name] = "";
			}
			settings["Port"] = "21";
			settings["AnonymousUser"] = Boolean.FalseString;
			settings["PasswordChecking"] = Boolean.FalseString;
			settings["PublishPasswordChecking"] = Boolean.FalseString;
			return settings;
		}

		#endregion

		#region Options file

		/// <summary>
		/// The machine's common application-data folder plus Evdador/Podium.
		/// </summary>
		private static string DefaultFolder
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
									"Evdador", "Podium");
			}
		}

		/// <summary>
		/// The user's list of the options folders used so far.
		/// </summary>
		private static string FolderListPath
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
									"Evdador", "Podium", FolderListFileName);
			}
		}

		private string ConfigFilePath
		{
			get { return Path.Combine(GetConfigFileDirectory(), OptionsFileName); }
		}

		public string GetConfigFileDirectory()
		{
			return m_folders[0];
		}

		public List<string> GetConfigurationFileList()
		{
			return new List<string>(m_folders);
		}

		/// <summary>
		/// Reads the options file of the current folder. False when the folder has none yet.
		/// </summary>
		public bool LoadConfigurationFile()
		{
			string folder = GetConfigFileDirectory();
			if (!Directory.Exists(folder) && folder != DefaultFolder)
			{
				throw new ConfigDirectoryNotFoundException(folder);
			}
			string file = ConfigFilePath;
			m_configFileLoaded = File.Exists(file);
			if (m_configFileLoaded)
			{
				XDocument document;
				try
				{
					document = XDocument.Load(file);
				}
				catch (UnauthorizedAccessException e)
				{
					throw new ConfigPermissionException(file, e);
				}
				Dictionary<string, string> settings = DefaultSettings();
				foreach (XElement element in document.Root.Elements())
				{
					if (settings.ContainsKey(element.Name.LocalName))
					{
						settings[element.Name.LocalName] = element.Value;
					}
				}
				m_savedSettings = settings;
				Reset();
			}
			return m_configFileLoaded;
		}

		public bool IsConfigFileWritable()
		{
			string file = ConfigFilePath;
			try
			{
				if ((File.GetAttributes(file) & FileAttributes.ReadOnly) != 0)
				{
					throw new UnauthorizedAccessException(file + " is read-only");
				}
				using (new FileStream(file, FileMode.Open, FileAccess.Write))
				{
				}
			}
			catch (UnauthorizedAccessException e)
			{
				throw new ConfigPermissionException(file, e);
			}
			return true;
		}

		/// <summary>
		/// Writes the options file in the current folder, creating the folder.
		/// </summary>
		public void SaveConfigurationFile()
		{
			string file = ConfigFilePath;
			XElement options = new XElement("PodiumOptions");
			foreach (KeyValuePair<string, string> setting in m_settings)
			{
				options.Add(new XElement(setting.Key, setting.Value));
			}
			try
			{
				Directory.CreateDirectory(GetConfigFileDirectory());
				if (File.Exists(file))
				{
					IsConfigFileWritable();
				}
				new XDocument(options).Save(file);
			}
			catch (UnauthorizedAccessException e)
			{
				throw new ConfigPermissionException(file, e);
			}
			m_savedSettings = new Dictionary<string, string>(m_settings);
		}

		/// <summary>
		/// Makes path the current options folder: its options file is loaded, or, where it has
		/// none, the current options are saved there. False when it is the current folder already.
		/// </summary>
		public bool ChangeSavedFolder(string path)
		{
			string folder = Path.GetFullPath(path);
			if (folder == GetConfigFileDirectory())
			{
				return false;
			}
			if (!Directory.Exists(folder))
			{
				throw new ConfigDirectoryNotFoundException(folder);
			}
			m_folders.Remove(folder);
			m_folders.Insert(0, folder);
			if (File.Exists(ConfigFilePath))
			{
				LoadConfigurationFile();
			}
			else
			{
				SaveConfigurationFile();
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FolderListPath));
			File.WriteAllLines(FolderListPath, m_folders.ToArray());
			return true;
		}

		#endregion

		#region FTP

		/// <summary>
		/// Tests an anonymous login to host and the podcast folder there.
		/// </summary>
		public void TestConnection(string host, int port, string folder, string webAddress, bool asynchronous,
								   TestConnectionResultDelegate result)
		{
			TestConnection(host, port, "anonymous", "anonymous", folder, webAddress, asynchronous, result);
		}

		/// <summary>
		/// Logs in to host and goes to the podcast folder, creating it where it is missing; then
		/// hands the outcome to result, on a worker thread when asynchronous.
		/// </summary>
		public void TestConnection(string host, int port, string username, string password, string folder,
								   string webAddress, bool asynchronous, TestConnectionResultDelegate result)
		{
			FtpClient client = CreateClient(host, port, username, password);
			lock (m_lock)
			{
				m_testClient = client;
			}
			Run(delegate
			{
				string failure = null;
				try
				{
					client.Connect();
					try
					{
						if (!client.DirectoryExists(folder))
						{
							client.CreateDirectory(folder, true);
						}
					}
					catch (FtpCommandException e)
					{
						Trace.WriteLine(e, TraceLevel.Warning);
						failure = Sr.GetString("FtpPodcastFolderInvalid");
					}
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
				finally
				{
					client.Dispose();
				}
				result(this, new ConnectionEstablishedEventArgs(failure == null, failure));
			}, asynchronous);
		}

		/// <summary>
		/// Drops the connection of a test that is still running. The client waits for its running
		/// command before it is released, so that is done on a worker thread and the caller goes on.
		/// </summary>
		public void TestDisconnect(string reason)
		{
			lock (m_lock)
			{
				if (m_testClient != null)
				{
					Trace.WriteLine(reason, TraceLevel.Info);
					FtpClient client = m_testClient;
					Run(delegate { client.Dispose(); }, true);
				}
			}
		}

		/// <summary>
		/// Lists the podcast folder on a worker thread, each sub-folder being one podcast, and hands
		/// the PodcastDetails to result.
		/// </summary>
		public void GetPodcastList(PodcastListDelegate result)
		{
			if (String.IsNullOrEmpty(FtpAddress))
			{
				throw new MissingSettingException(MissingSetting.Address);
			}
			if (Port < 1)
			{
				throw new MissingSettingException(MissingSetting.Port);
			}
			if (!AnonymousUser && String.IsNullOrEmpty(FtpUsername))
			{
				throw new MissingSettingException(MissingSetting.Username);
			}
			if (!AnonymousUser && String.IsNullOrEmpty(FtpPassword))
			{
				throw new MissingSettingException(MissingSetting.Password);
			}
			if (String.IsNullOrEmpty(PodcastFolder))
			{
				throw new MissingSettingException(MissingSetting.PodcastDir);
			}
			FtpClient client = CreateClient();
			string folder = PodcastFolder;
			Run(delegate
			{
				ListPodcastsEventArgs listPodcasts;
				try
				{
					List<PodcastDetails> podcasts = new List<PodcastDetails>();
					client.Connect();
					foreach (FtpListItem item in client.GetListing(folder))
					{
						if (item.Type == FtpObjectType.Directory)
						{
							podcasts.Add(new PodcastDetails(item.Name, item.Modified));
						}
					}
					listPodcasts = new ListPodcastsEventArgs(true, podcasts.GetEnumerator(), null);
				}
				catch (Exception e)
				{
					Trace.WriteLine(e, TraceLevel.Error);
					listPodcasts = new ListPodcastsEventArgs(false, null,
						Sr.GetString("PodcastListError") + Environment.NewLine + e.Message);
				}
				finally
				{
					client.Dispose();
				}
				result(this, listPodcasts);
			}, true);
		}

		/// <summary>
		/// Removes each podcast's folder from the podcast folder on a worker thread. Raises
		/// PodcastDeletionStatus, on the caller's thread, for each podcast removed, then once with
		/// CycleComplete; or once for a failure.
		/// </summary>
		public void DeletePodcast(List<string> names)
		{
			FtpClient client = CreateClient();
			string folder = PodcastFolder.TrimEnd('/');
			SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
			m_busyReason = Sr.GetString("DeletePodcastCaption");
			m_busy = true;
			Run(delegate
			{
				DeletePodcastEventArgs last = new DeletePodcastEventArgs(true, null, true, null);
				string name = null;
				try
				{
					client.Connect();
					foreach (string podcast in names)
					{
						name = podcast;
						string path = folder + "/" + podcast;
						client.DeleteDirectory(path);
						RaiseDeletionStatus(context, new DeletePodcastEventArgs(true, path, false, null));
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine(e, TraceLevel.Error);
					last = new DeletePodcastEventArgs(false, null, false, Sr.GetString("PodcastDeleteError", name, e.Message));
				}
				finally
				{
					client.Dispose();
					m_busy = false;
				}
				RaiseDeletionStatus(context, last);
			}, true);
		}

		private void RaiseDeletionStatus(SynchronizationContext context, DeletePodcastEventArgs deletePodcast)
		{
			DeletePodcastEventHandler handler = PodcastDeletionStatus;
			if (handler != null)
			{
				context.Send(delegate { handler(this, deletePodcast); }, null);
			}
		}

		private FtpClient CreateClient()
		{
			if (AnonymousUser)
			{
				return CreateClient(FtpAddress, Port, "anonymous", "anonymous");
			}
			return CreateClient(FtpAddress, Port, FtpUsername, FtpPassword);
		}

		private static FtpClient CreateClient(string host, int port, string username, string password)
		{
			FtpClient client = new FtpClient(host, username, password, port);
			client.LegacyLogger = delegate(FtpTraceLevel level, string message) { Trace.WriteLine(message); };
			return client;
		}

		private static void Run(ThreadStart work, bool asynchronous)
		{
			if (asynchronous)
			{
				Thread thread = new Thread(work);
				thread.IsBackground = true;
				thread.Start();
			}
			else
			{
				work();
			}
		}

		#endregion
	}
}
