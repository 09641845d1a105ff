/*
 * Checks the password dialog that appears at start when PasswordChecking is set. Enter fills the
 * dialog's password box and clicks OK, and Answering hands each queued answer to the next dialog
 * in turn.
 */
using System;
using System.Windows.Forms;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;

namespace Evdador.Podium.Config.Tests
{
	public class PasswordTests
	{
		private static Action<Form> Enter(string password)
		{
			return delegate(Form dialog)
			{
				Get<TextBox>(dialog, "m_TextBoxPassword").Text = password;
				Get<Button>(dialog, "m_ButtonOk").PerformClick();
			};
		}

		[Fact]
		public void WrongPasswordKeepsTheDialogAndTheRightOneOpensTheWindow()
		{
			Ui(delegate
			{
				NewOptionsFolder(config => { config.PasswordChecking = true; config.Password = "open sesame"; });
				ConfigurationForm form = null;
				// Answers are used in order: the wrong password, OK on the InvalidPassword box,
				// then the right password. Only the message box text is recorded, because Enter
				// records nothing.
				var seen = Answering(() => form = Start(), Enter("wrong"), Reply(DialogResult.OK), Enter("open sesame"));
				Assert.Equal(new[] { Text("InvalidPassword") }, seen);
				Assert.True(form.Visible);
			});
		}

		[Fact]
		public void CloseEndsWithoutTheMainWindow()
		{
			Ui(delegate
			{
				NewOptionsFolder(config => { config.PasswordChecking = true; config.Password = "open sesame"; });
				ConfigurationForm form = null;
				// Clicking Close on the password dialog must leave the started form disposed.
				Answering(() => form = Start(), dialog => Get<Button>(dialog, "m_ButtonClose").PerformClick());
				Assert.True(form.IsDisposed);
			});
		}
	}
}
