using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class AdsTests : GameTest
{
    private const string Banner = "guitexture \"Ads\" at 250,433 300x47";

    [Fact]
    public void PauseSlidesInTheMyDasBannerWhichOpensItsLink()
    {
        StartNoBombs();
        Player.Click(30, 450);
        Player.Wait(3);
        Assert.Contains(Banner, Screen);
        var image = "http://ads.mp.mydas.mobi/banner/mydas.gif?ad=1&size=320x50";
        // The hash is the lowercase hex MD5 of the key string followed by the image link.
        var hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("YOUR_HASH_KEY" + image))).ToLowerInvariant();
        var request = Player.Log.FindIndex(l => l.StartsWith("http://ads.mp.mydas.mobi/getAd.php5?apid=YOUR_MYDAS_ANDROID_APID"));
        Assert.True(request >= 0);
        // The search starts at the MyDas request, so the conversion must come after it; inside the
        // query value the image link's ampersand is written as %26.
        Assert.Contains("http://gif2png/gif2png.php?url=" + image.Replace("&", "%26") + "&hash=" + hash, Player.Log.Skip(request));

        Player.Click(400, 455);
        Assert.Contains("OpenURL http://ads.mp.mydas.mobi/click?net=mydas&ad=1", Player.Log);
        Player.Click(310, 241);
        Assert.DoesNotContain(Banner, Screen);
    }

    [Fact]
    public void WhenMyDasDoesNotAnswerTheInnerActiveBannerComes()
    {
        // This is set after the base constructor has enabled all three networks, so only this test
        // gets a 404 from MyDas.
        AdServer.Networks = new[] { "inneractive", "jumptap" };
        StartNoBombs();
        Player.Click(30, 450);
        Player.Wait(3);
        Assert.Contains(Banner, Screen);
        Player.Click(400, 455);
        Assert.Contains("OpenURL http://m2m1.inner-active.com/click?net=inneractive&ad=1", Player.Log);
    }
}
