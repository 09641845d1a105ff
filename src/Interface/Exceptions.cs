using System;

namespace Evdador.Podium.Config.Interface
{
	/// <summary>
	/// The options file cannot be read or written.
	/// </summary>
	public class ConfigPermissionException : Exception
	{
		private readonly string m_filename;

		public ConfigPermissionException(string filename, Exception innerException)
			: base("No permission to use the options file " + filename, innerException)
		{
			m_filename = filename;
		}

		public string Filename
		{
			get { return m_filename; }
		}
	}

	/// <summary>
	/// The options file is missing.
	/// </summary>
	public class ConfigFileNotFoundException : Exception
	{
		private readonly string m_filename;

		public ConfigFileNotFoundException(string filename)
			: base("The options file " + filename + " does not exist")
		{
			m_filename = filename;
		}

		public string Filename
		{
			get { return m_filename; }
		}
	}

	/// <summary>
	/// The options folder does not exist.
	/// </summary>
	public class ConfigDirectoryNotFoundException : Exception
	{
		private readonly string m_directory;

		public ConfigDirectoryNotFoundException(string directory)
			: base("The options folder " + directory + " does not exist")
		{
			m_directory = directory;
		}

		public string Directory
		{
			get { return m_directory; }
		}
	}

	/// <summary>
	/// The FTP settings that the podcast list needs.
	/// </summary>
	public enum MissingSetting
	{
		Address,
		Port,
		Username,
		Password,
		PodcastDir
	}

	/// <summary>
	/// A setting that the podcast list needs is empty.
	/// </summary>
	public class MissingSettingException : Exception
	{
		private readonly MissingSetting m_missingSetting;

		public MissingSettingException(MissingSetting missingSetting)
			: base("The setting " + missingSetting + " is missing")
		{
			m_missingSetting = missingSetting;
		}

		public MissingSetting MissingSetting
		{
			get { return m_missingSetting; }
		}
	}
}
