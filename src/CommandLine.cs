using System.Collections.Generic;

namespace Evdador.Podium.Config
{
	/// <summary>
	/// The switches given on the command line, as -name or /name.
	/// </summary>
	static class CommandLine
	{
		private static readonly List<string> m_keys = new List<string>();

		public static void Initialise(string[] args)
		{
			m_keys.Clear();
			foreach (string arg in args)
			{
				if (arg.Length > 1 && (arg[0] == '-' || arg[0] == '/'))
				{
					m_keys.Add(arg.Substring(1).ToLowerInvariant());
				}
			}
		}

		public static bool CheckKeyExists(string name)
		{
			return m_keys.Contains(name.ToLowerInvariant());
		}
	}
}
