// Stand-in for the maker's Evdador.Diagnostics library: a small working replacement with only the
// members that Podium Configuration calls. Lines go to System.Diagnostics.Trace.Listeners.
using System;
using System.Diagnostics;

namespace Evdador.Diagnostics
{
	/// <summary>
	/// Writes lines to the trace listeners, dropping those above the level of Switch.
	/// </summary>
	public static class Trace
	{
		private static readonly object m_lock = new object();
		private static readonly TraceSwitch m_switch = new TraceSwitch("Evdador", "Trace output level", "Info");

		public static TraceListenerCollection Listeners
		{
			get { return System.Diagnostics.Trace.Listeners; }
		}

		public static TraceSwitch Switch
		{
			get { return m_switch; }
		}

		/// <summary>
		/// When set, each line is written with its level as the category, e.g. "Error: ...".
		/// </summary>
		public static bool OutputLevelAsCategory { get; set; }

		public static bool AutoFlush { get; set; }

		public static void WriteLine(object value)
		{
			WriteLine(value, TraceLevel.Verbose);
		}

		public static void WriteLine(object value, TraceLevel level)
		{
			if (level > m_switch.Level)
			{
				return;
			}
			lock (m_lock)
			{
				foreach (TraceListener listener in Listeners)
				{
					string text = Convert.ToString(value);
					if ((listener.TraceOutputOptions & TraceOptions.DateTime) != 0)
					{
						text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text;
					}
					if (OutputLevelAsCategory)
					{
						listener.WriteLine(text, level.ToString());
					}
					else
					{
						listener.WriteLine(text);
					}
					if (AutoFlush)
					{
						listener.Flush();
					}
				}
			}
		}
	}
}
