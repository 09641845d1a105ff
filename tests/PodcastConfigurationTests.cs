/*
 * Tests PodcastConfiguration directly, without the window or the Ui thread. It covers the web
 * address check, change tracking against the last save, the default port, and which account
 * setting GetPodcastList needs. Each test writes an options file with NewOptionsFolder and reads
 * it back through Reload.
 */
using Evdador.Podium.Config.Interface;
using Xunit;
using static Evdador.Podium.Config.Tests.Harness;

namespace Evdador.Podium.Config.Tests
{
	public class PodcastConfigurationTests
	{
		[Theory]
		[InlineData("https://example.org/podcasts/", true)]
		[InlineData("www.example.org/podcasts/", false)]
		public void AWebAddressIsAnAbsoluteHttpAddress(string address, bool valid)
		{
			// The address with a scheme counts as absolute; the one without a scheme is refused.
			Assert.Equal(valid, PodcastConfiguration.WebAddressValid(address));
		}

		[Fact]
		public void ChangesCountFromTheLastSaveAndResetGoesBack()
		{
			NewOptionsFolder(config => config.FtpAddress = "saved.example");
			// Changes are counted from this freshly loaded state.
			PodcastConfiguration options = Reload();
			options.FtpAddress = "changed.example";
			Assert.True(options.SettingModified);
			options.Reset();
			Assert.False(options.SettingModified);
			Assert.Equal("saved.example", options.FtpAddress);
			options.Port = 2100;
			// Saving makes port 2100 the new baseline, which clears SettingModified.
			options.SaveConfigurationFile();
			Assert.False(options.SettingModified);
		}

		[Fact]
		public void PortIs21WhenUnset()
		{
			// A null setup deletes the options file, so no saved port exists.
			NewOptionsFolder(null);
			Assert.Equal(21, Reload().Port);
		}

		[Theory]
		[InlineData(false, MissingSetting.Username)]
		[InlineData(true, null)]
		public void TheAccountIsNeededUnlessAnonymous(bool anonymous, MissingSetting? missing)
		{
			NewOptionsFolder(config => { UseServer(config, "/"); config.FtpUsername = ""; config.AnonymousUser = anonymous; });
			// The callback is empty. Only a MissingSettingException is kept; any other exception,
			// or none, yields null.
			MissingSettingException exception = Record.Exception(() => Reload().GetPodcastList(delegate { })) as MissingSettingException;
			Assert.Equal(missing, exception == null ? (MissingSetting?)null : exception.MissingSetting);
		}
	}
}
