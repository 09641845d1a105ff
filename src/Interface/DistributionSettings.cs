namespace Evdador.Podium.Config.Interface
{
	/// <summary>
	/// The FTP publishing settings as entered on the Publish tab.
	/// </summary>
	public class DistributionSettings
	{
		public string FtpAddress { get; set; }

		public int Port { get; set; }

		public bool Anonymous { get; set; }

		public string Username { get; set; }

		public string Password { get; set; }

		public string PodcastFolder { get; set; }

		public string WebAddress { get; set; }
	}
}
