/*
 * Tests how the configuration program starts. Two tests run PodiumConfiguration.exe under mono as
 * child processes, each with XDG_CONFIG_HOME set to a fresh folder, and poll that folder for the
 * log files the program writes. A third test calls the command-line and tracer setup in this
 * process through reflection and then reads back the log it produced. The last test opens the main
 * window and checks its captions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;
using Trace = Evdador.Diagnostics.Trace;

namespace Evdador.Podium.Config.Tests
{
	public class StartTests
	{
		private static Process StartProgram(string profile, string args)
		{
			// The executable path is quoted so that a base directory containing spaces stays a
			// single argument, and the extra arguments follow it.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PodiumConfiguration.exe") + "\" " + args);
			start.UseShellExecute = false;
			// Each child gets the test's folder as its config home, and FindLog searches that same
			// folder.
			start.EnvironmentVariables["XDG_CONFIG_HOME"] = profile;
			return Process.Start(start);
		}

		/// <summary>
		/// Searches the folder tree every 100 ms for up to 30 seconds and returns the first match,
		/// or null on timeout so the caller's assertion fails.
		/// </summary>
		private static string FindLog(string profile, string name)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.Elapsed < TimeSpan.FromSeconds(30))
			{
				string log = Directory.GetFiles(profile, name, SearchOption.AllDirectories).FirstOrDefault();
				if (log != null)
				{
					return log;
				}
				Thread.Sleep(100);
			}
			return null;
		}

		[Fact]
		public void SecondInstanceWritesItsOwnLog()
		{
			string profile = NewFolder();
			Process first = StartProgram(profile, "-verbose");
			Process second = null;
			try
			{
				string log = FindLog(profile, "log.txt");
				Assert.NotNull(log);
				// The first log's write time is recorded so the last assertion can show the second
				// instance never wrote to it.
				DateTime written = File.GetLastWriteTimeUtc(log);
				second = StartProgram(profile, "");
				// The second instance's log is named after its process id, so process 4321 writes
				// log4321.txt.
				Assert.NotNull(FindLog(profile, "log" + second.Id + ".txt"));
				// The one-second wait gives an early exit or a late write to the first log time to
				// show.
				Thread.Sleep(1000);
				Assert.False(first.HasExited);
				Assert.False(second.HasExited);
				Assert.Equal(written, File.GetLastWriteTimeUtc(log));
			}
			finally
			{
				// Killing in finally keeps failed assertions from leaving mono processes running;
				// second stays null if it was never started.
				first.Kill();
				if (second != null)
				{
					second.Kill();
				}
			}
		}

		[Theory]
		[InlineData("-verbose", true)]
		[InlineData("/verbose", true)]
		[InlineData("-quiet", false)]
		public void VerboseSwitchPutsVerboseLinesInTheLog(string argument, bool logged)
		{
			Type program = typeof(ConfigurationForm).Assembly.GetType("Evdador.Podium.Config.Program");
			Type commandLine = typeof(ConfigurationForm).Assembly.GetType("Evdador.Podium.Config.CommandLine");
			// A fresh config home means the later search finds only this run's log.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
			// The switch is parsed before the tracer is set up, so the tracer is created after the
			// verbosity has been chosen.
			commandLine.GetMethod("Initialise", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { new[] { argument } });
			program.GetMethod("InitialiseTracer", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			// The listener is taken by name so it can be removed and closed before the file is
			// read, which flushes its output.
			System.Diagnostics.TraceListener listener = Trace.Listeners["LogFileTraceListener"];
			try
			{
				Trace.WriteLine("verbose line");
				Trace.WriteLine("info line", TraceLevel.Info);
			}
			finally
			{
				Trace.Listeners.Remove(listener);
				listener.Close();
			}
			// Single fails if the run produced no log file or more than one.
			string log = File.ReadAllText(Directory.GetFiles(Application.UserAppDataPath, "log*.txt").Single());
			Assert.Contains("Info: ", log);
			Assert.Contains("info line", log);
			Assert.Equal(logged, log.Contains("Verbose: ") && log.Contains("verbose line"));
		}

		[Fact]
		public void StartOpensTheMainWindow()
		{
			Ui(delegate
			{
				NewOptionsFolder(config => { });
				ConfigurationForm form = Start();
				Assert.Equal("Podium Configuration", form.Text);
				Assert.Equal(new[] { "Publish", "Podcast management", "Tool settings" },
					Get<TabControl>(form, "m_tabControl").TabPages.Cast<TabPage>().Select(page => page.Text));
				Assert.Equal("OK", Get<Button>(form, "m_okButton").Text);
				Assert.Equal("Cancel", Get<Button>(form, "m_cancelButton").Text);
			});
		}
	}
}
