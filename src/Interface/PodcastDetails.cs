using System;

namespace Evdador.Podium.Config.Interface
{
	/// <summary>
	/// A podcast published on the FTP server: a sub-folder of the podcast folder.
	/// </summary>
	public class PodcastDetails
	{
		private readonly string m_podcastName;
		private readonly DateTime m_lastModified;

		public PodcastDetails(string podcastName, DateTime lastModified)
		{
			m_podcastName = podcastName;
			m_lastModified = lastModified;
		}

		public string PodcastName
		{
			get { return m_podcastName; }
		}

		public DateTime LastModified
		{
			get { return m_lastModified; }
		}
	}
}
