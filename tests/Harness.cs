using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Evdador.Podium.Config.Interface;
using FluentFTP;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evdador.Podium.Config.Tests
{
	/// <summary>
	/// Starts the program's window on one UI thread, answers the dialogs that it opens and reaches
	/// its controls by their field names. The FTP servers are those that README and .ci/run start.
	/// </summary>
	static class Harness
	{
		public const string FtpHost = "127.0.0.1";
		public const int FtpPort = 2121;
		public const int AnonymousFtpPort = 2122;
		public const string FtpUser = "podium";
		public const string FtpPassword = "podium-secret";

		private static readonly BlockingCollection<Action> m_work = new BlockingCollection<Action>();
		private static Queue<Action<Form>> m_answers = new Queue<Action<Form>>();
		private static readonly HashSet<Form> m_answering = new HashSet<Form>();
		private static List<string> m_seen = new List<string>();

		static Harness()
		{
			Thread thread = new Thread(delegate()
			{
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
				foreach (Action work in m_work.GetConsumingEnumerable())
				{
					work();
				}
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		/// <summary>
		/// Runs a test on the UI thread, as Application.Run would.
		/// </summary>
		public static void Ui(Action test)
		{
			ExceptionDispatchInfo error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				m_work.Add(delegate
				{
					try
					{
						test();
					}
					catch (Exception e)
					{
						error = ExceptionDispatchInfo.Capture(e is TargetInvocationException ? e.InnerException : e);
					}
					finally
					{
						foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
						{
							form.Dispose();
						}
						done.Set();
					}
				});
				done.WaitOne();
			}
			if (error != null)
			{
				error.Throw();
			}
		}

		/// <summary>
		/// A text of the program's LocalisedResources, formatted with args.
		/// </summary>
		public static string Text(string name, params object[] args)
		{
			string text = new ResourceManager("Evdador.Podium.Config.LocalisedResources", typeof(ConfigurationForm).Assembly).GetString(name);
			return args.Length == 0 ? text : string.Format(text, args);
		}

		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "podium-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// A fresh user profile whose options folder is a new one, holding an options file that setup
		/// fills, or none when setup is null.
		/// </summary>
		public static string NewOptionsFolder(Action<PodcastConfiguration> setup)
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
			string folder = NewFolder();
			NewSingletons();
			PodcastConfiguration config = PodcastConfiguration.Instance;
			config.ChangeSavedFolder(folder);
			if (setup == null)
			{
				File.Delete(OptionsFile(folder));
			}
			else
			{
				setup(config);
				config.SaveConfigurationFile();
			}
			NewSingletons();
			return folder;
		}

		public static string OptionsFile(string folder)
		{
			return Path.Combine(folder, "PodiumOptions.xml");
		}

		/// <summary>
		/// Starts the window as Program does, on the options that NewOptionsFolder made.
		/// </summary>
		public static ConfigurationForm Start()
		{
			ConfigurationForm form = ConfigurationForm.GetInstance();
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// As the program's next start: the shared instances are made again.
		/// </summary>
		public static void NewSingletons()
		{
			typeof(PodcastConfiguration).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(ConfigurationForm).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		public static PodcastConfiguration Reload()
		{
			NewSingletons();
			PodcastConfiguration config = PodcastConfiguration.Instance;
			config.LoadConfigurationFile();
			return config;
		}

		public static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public static object Call(object owner, string method, params object[] args)
		{
			return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null,
				args.Select(arg => arg.GetType()).ToArray(), null).Invoke(owner, args);
		}

		public static void SelectTab(ConfigurationForm form, string page)
		{
			Get<TabControl>(form, "m_tabControl").SelectedTab = Get<TabPage>(form, page);
			Application.DoEvents();
		}

		public static string[] Names(ListView list)
		{
			return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
		}

		public static void WaitFor(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "Timed out");
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Runs action and hands each dialog that opens, in turn, to the next answer; returns the
		/// texts of the message boxes answered with Reply.
		/// </summary>
		public static List<string> Answering(Action action, params Action<Form>[] answers)
		{
			m_answers = new Queue<Action<Form>>(answers);
			m_seen = new List<string>();
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
			{
				timer.Interval = 50;
				timer.Tick += AnswerDialog;
				timer.Start();
				action();
				WaitFor(() => m_answers.Count == 0 && m_answering.Count == 0);
				Application.DoEvents();
			}
			return m_seen;
		}

		/// <summary>
		/// Answers a message box with result, noting its text.
		/// </summary>
		public static Action<Form> Reply(DialogResult result)
		{
			return delegate(Form dialog)
			{
				FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				m_seen.Add(text == null ? dialog.Text : (string)text.GetValue(dialog));
				dialog.DialogResult = result;
			};
		}

		private static void AnswerDialog(object sender, EventArgs e)
		{
			Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => !(form is ConfigurationForm) &&
				form.Visible && form.DialogResult == DialogResult.None && !m_answering.Contains(form));
			if (dialog == null)
			{
				return;
			}
			if (m_answers.Count == 0)
			{
				m_seen.Add("Unexpected dialog " + dialog.Text);
				dialog.DialogResult = DialogResult.Cancel;
				return;
			}
			// Answered after the tick returns: a timer does not tick again inside its own handler, and
			// the answer may open the next dialog.
			Action<Form> answer = m_answers.Dequeue();
			m_answering.Add(dialog);
			dialog.BeginInvoke((MethodInvoker)delegate
			{
				try
				{
					answer(dialog);
				}
				finally
				{
					m_answering.Remove(dialog);
				}
			});
		}

		public static FtpClient Ftp()
		{
			FtpClient client = new FtpClient(FtpHost, FtpUser, FtpPassword, FtpPort);
			client.Connect();
			return client;
		}

		/// <summary>
		/// A new podcast folder on the server holding the given podcasts, each with a file.
		/// </summary>
		public static string NewPodcastFolder(params string[] podcasts)
		{
			string folder = "/podcasts-" + Guid.NewGuid().ToString("N");
			using (FtpClient client = Ftp())
			{
				client.CreateDirectory(folder);
				foreach (string podcast in podcasts)
				{
					client.UploadBytes(new byte[] { 1, 2, 3 }, folder + "/" + podcast + "/episode.mp3", FtpRemoteExists.Overwrite, true);
				}
			}
			return folder;
		}

		public static void UseServer(PodcastConfiguration config, string podcastFolder)
		{
			config.FtpAddress = FtpHost;
			config.Port = FtpPort;
			config.FtpUsername = FtpUser;
			config.FtpPassword = FtpPassword;
			config.PodcastFolder = podcastFolder;
			config.WebAddress = "http://www.example.org/podcasts/";
		}
	}
}
