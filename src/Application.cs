using System.IO;
using System.Windows.Forms;

namespace Evdador.Podium.Config
{
	/// <summary>
	/// Windows Forms' Application, with a check for another running instance of the program.
	/// </summary>
	static class Application
	{
		/// <summary>
		/// Holds a lock on the instance file while the program runs.
		/// </summary>
		private static FileStream m_instanceLock;

		public static string UserAppDataPath
		{
			get { return System.Windows.Forms.Application.UserAppDataPath; }
		}

		public static void EnableVisualStyles()
		{
			System.Windows.Forms.Application.EnableVisualStyles();
		}

		public static void SetCompatibleTextRenderingDefault(bool defaultValue)
		{
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(defaultValue);
		}

		public static void Run(Form mainForm)
		{
			System.Windows.Forms.Application.Run(mainForm);
		}

		/// <summary>
		/// False when another instance holds the lock on the instance file in UserAppDataPath.
		/// </summary>
		public static bool IsFirstInstance()
		{
			if (m_instanceLock == null)
			{
				FileStream stream = new FileStream(Path.Combine(UserAppDataPath, "instance.lock"),
												   FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				try
				{
					stream.Lock(0, 1);
					m_instanceLock = stream;
				}
				catch (IOException)
				{
					stream.Dispose();
					return false;
				}
			}
			return true;
		}
	}
}
