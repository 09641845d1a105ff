/*
 * Checks the publish tab: the settings shown from an options file, filtering of port keys, the two
 * FTP checks and their result labels, the timeout of a hanging connection test, and validation
 * before a test. StartOnServer writes options pointing at the test server and starts the window.
 * TypePort puts text in the port box, passes one key to the nonpublic KeyPress handler, and
 * returns whether the key was let through. ClickAndWait clicks a button and waits until its result
 * label shows text.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;

namespace Evdador.Podium.Config.Tests
{
	public class PublishTests
	{
		private static ConfigurationForm StartOnServer(string podcastFolder)
		{
			NewOptionsFolder(config => UseServer(config, podcastFolder));
			return Start();
		}

		private static bool TypePort(ConfigurationForm form, string text, char key)
		{
			Get<TextBox>(form, "m_portTextBox").Text = text;
			KeyPressEventArgs press = new KeyPressEventArgs(key);
			// If the handler sets Handled, the key is refused; TypePort returns the inverse.
			Call(form, "PortTextBox_KeyPress", form, press);
			return !press.Handled;
		}

		[Fact]
		public void SettingsComeFromTheOptionsFileAndAnonymousDisablesTheAccount()
		{
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer("/shows");
				Assert.Equal(FtpHost, Get<TextBox>(form, "m_ftpAddressTextBox").Text);
				Assert.Equal(FtpPort.ToString(), Get<TextBox>(form, "m_portTextBox").Text);
				Assert.Equal(FtpUser, Get<TextBox>(form, "m_usernameTextBox").Text);
				Assert.Equal("/shows", Get<TextBox>(form, "m_podcastFolderTextBox").Text);
				Get<CheckBox>(form, "m_anonymousCheckBox").Checked = true;
				Assert.False(Get<TextBox>(form, "m_usernameTextBox").Enabled);
				Assert.False(Get<TextBox>(form, "m_passwordTextBox").Enabled);
			});
		}

		[Fact]
		public void PortTakesDigitsUpTo65535()
		{
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer("/");
				// Traced: 80 plus 0 gives 800, which is allowed. x is not a digit. 6553 plus 6
				// would give 65536, over the limit. 6553 plus 5 gives 65535, which is allowed.
				// Backspace is let through.
				Assert.True(TypePort(form, "80", '0'));
				Assert.False(TypePort(form, "80", 'x'));
				Assert.False(TypePort(form, "6553", '6'));
				Assert.True(TypePort(form, "6553", '5'));
				Assert.True(TypePort(form, "6553", '\b'));
			});
		}

		private static void ClickAndWait(ConfigurationForm form, string button, Label result)
		{
			Get<Button>(form, button).PerformClick();
			// Result labels start empty, as the validation test asserts, so any text means the
			// check has finished.
			WaitFor(() => result.Text.Length > 0);
		}

		[Fact]
		public void CanIFtpReachesTheFixedTestAccount()
		{
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer("/");
				Label result = Get<Label>(form, "m_checkFtpResultsLabel");
				ClickAndWait(form, "m_checkFtpButton", result);
				Assert.Equal(Text("CheckFtpAccessSucceeded"), result.Text);
				// Success is shown in green, and failures in red.
				Assert.Equal(Color.Green, result.ForeColor);
			});
		}

		[Fact]
		public void TestConnectionLogsInAndMakesThePodcastFolder()
		{
			Ui(delegate
			{
				// The folder does not exist yet, so finding it afterwards shows that the
				// connection test created it.
				string folder = "/new-" + System.Guid.NewGuid().ToString("N");
				ConfigurationForm form = StartOnServer(folder);
				Label result = Get<Label>(form, "m_testConnectionResultsLabel");
				ClickAndWait(form, "m_testConnectionButton", result);
				Assert.Equal(Text("TestFtpConnectionSucceeded"), result.Text);
				Assert.Equal(Color.Green, result.ForeColor);
				using (FluentFTP.FtpClient client = Ftp())
				{
					Assert.True(client.DirectoryExists(folder));
				}
			});
		}

		[Fact]
		public void TestConnectionWithAWrongPasswordFailsWithTheReason()
		{
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer("/");
				Get<TextBox>(form, "m_passwordTextBox").Text = "wrong";
				Label result = Get<Label>(form, "m_testConnectionResultsLabel");
				ClickAndWait(form, "m_testConnectionButton", result);
				Assert.StartsWith(Text("TestFtpConnectionFailed", "").Trim(), result.Text);
				// Longer than the bare message, so a reason was appended to it.
				Assert.True(result.Text.Length > Text("TestFtpConnectionFailed", "").Length);
				Assert.Equal(Color.Red, result.ForeColor);
			});
		}

		[Fact]
		public void TestConnectionAsAnonymous()
		{
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer("/");
				// The anonymous server listens on its own port. Ticking the checkbox disables the
				// account boxes.
				Get<TextBox>(form, "m_portTextBox").Text = AnonymousFtpPort.ToString();
				Get<CheckBox>(form, "m_anonymousCheckBox").Checked = true;
				Label result = Get<Label>(form, "m_testConnectionResultsLabel");
				ClickAndWait(form, "m_testConnectionButton", result);
				Assert.Equal(Text("TestFtpConnectionSucceeded"), result.Text);
			});
		}

		[Fact]
		public void TestConnectionThatHangsTimesOutAtOnce()
		{
			// A server that sends its greeting a byte a second for 6 s, never ending the line.
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			// greeting is set once the first byte has been sent; closed is set after the
			// connection is dropped.
			ManualResetEvent greeting = new ManualResetEvent(false), closed = new ManualResetEvent(false);
			new Thread(delegate()
			{
				// Accepts just one connection, which is the window's test.
				using (TcpClient client = server.AcceptTcpClient())
				{
					for (int second = 0; second < 6; second++)
					{
						client.GetStream().WriteByte((byte)'2');
						greeting.Set();
						Thread.Sleep(1000);
					}
				}
				closed.Set();
			}) { IsBackground = true }.Start();
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer("/");
				Get<TextBox>(form, "m_portTextBox").Text = ((IPEndPoint)server.LocalEndpoint).Port.ToString();
				Get<Button>(form, "m_testConnectionButton").PerformClick();
				// Waits up to 10 s for the window to connect and receive a byte, so the test is
				// under way before the timeout fires.
				Assert.True(greeting.WaitOne(10000));
				// As the timer does after 60 s.
				Stopwatch watch = Stopwatch.StartNew();
				// The handler is called at once, with the form's timer and null event arguments.
				// It must return within 3 s even though the connection still hangs.
				form.GetType().GetMethod("TestConnectionTimeoutTimer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(form, new object[] { Get<System.Timers.Timer>(form, "m_timeoutTimer"), null });
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(3), "The window hung for " + watch.Elapsed);
				// The message is formatted with 60, and the tabs are usable again.
				Assert.Equal(Text("ConnectionTimeout", 60), Get<Label>(form, "m_testConnectionResultsLabel").Text);
				Assert.True(Get<TabControl>(form, "m_tabControl").Enabled);
				// The late result of the dropped test reaches the window before it closes.
				WaitFor(() => closed.WaitOne(0));
				// Two more seconds of DoEvents give the late result time to arrive. Its effect on
				// the window is not checked.
				watch.Restart();
				WaitFor(() => watch.Elapsed > TimeSpan.FromSeconds(2));
			});
			// Stops the listener only after Ui returns, once the window has been disposed.
			server.Stop();
		}

		[Fact]
		public void TestConnectionValidatesEachSetting()
		{
			Ui(delegate
			{
				ConfigurationForm form = StartOnServer("/");
				// Each case spoils one box on an otherwise valid form; the web address has a
				// non-HTTP scheme.
				var cases = new[]
				{
					new { Box = "m_ftpAddressTextBox", Value = "", Message = "FtpAddressInvalid" },
					new { Box = "m_usernameTextBox", Value = "", Message = "FtpUserNameInvalid" },
					new { Box = "m_passwordTextBox", Value = "", Message = "FtpPasswordInvalid" },
					new { Box = "m_webAddressTextBox", Value = "ftp://example.org/", Message = "WebAddressInvalid" },
				};
				foreach (var invalid in cases)
				{
					// Each case gets a new window, so only one box is invalid at a time. The first
					// Dispose drops the window started above.
					form.Dispose();
					form = StartOnServer("/");
					Get<TextBox>(form, invalid.Box).Text = invalid.Value;
					// The warning box must be the only dialog, and the results label must stay
					// empty.
					var seen = Answering(() => Get<Button>(form, "m_testConnectionButton").PerformClick(), Reply(DialogResult.OK));
					Assert.Equal(new[] { Text(invalid.Message) }, seen);
					Assert.Equal("", Get<Label>(form, "m_testConnectionResultsLabel").Text);
				}
			});
		}
	}
}
