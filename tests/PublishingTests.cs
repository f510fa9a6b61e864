using System.Collections.Generic;
using obrario;
using Xunit;

public class PublishingTests
{
    [Fact]
    public void AdsBindingInitialisesAndReportsNoAdReady()
    {
        Assert.False(AdManager.isInitialized());
        int initialised = 0;
        AdManager.initialize(() => initialised++, "");

        Assert.Equal(1, initialised);
        Assert.True(AdManager.isInitialized());
        Assert.False(AdManager.isInterstitialReady());
        Assert.False(AdManager.isRewardedVideoReady());
        Dictionary<string, string> tracking = new Dictionary<string, string> { { "from", "test" } };
        Assert.Equal(AdResult.NotLoadedYet, AdManager.showInterstitial(tracking, state => { }));
        Assert.Equal(AdResult.NotLoadedYet, AdManager.showRewardedVideo(tracking, state => { }));
    }
}
