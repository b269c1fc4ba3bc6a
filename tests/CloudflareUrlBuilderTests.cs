/*
 * Checks whole URL strings from the builder registered by AddCloudflare, using a 1000x500 media/42
 * image unless told otherwise. Each test builds a fresh container, so only the settings passed in
 * differ. The static AddonSettings flag is shared, so parallel test runs are turned off for the
 * assembly and the disabled test restores the flag.
 */
using AdaptiveImages.Cloudflare;
using AdaptiveImages.Configuration;
using AdaptiveImages.Delivery;
using AdaptiveImages.Models;
using AdaptiveImages.Rendering;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AdaptiveImages.Cloudflare.Tests;

public class CloudflareUrlBuilderTests
{
    /// <summary>
    /// Passes the settings as given, null when omitted.
    /// </summary>
    private static IAdaptiveImageUrlBuilder Builder(CloudflareSettings? settings = null) =>
        new ServiceCollection().AddCloudflare(settings!).BuildServiceProvider().GetRequiredService<IAdaptiveImageUrlBuilder>();

    private static ImageRenderSettings Render(int width = 1000, int height = 500, string id = "42", string provider = "media") =>
        new(new SingleImage { Id = id, Provider = provider, Width = width, Height = height });

    [Fact]
    public void AddCloudflareRegistersOneSingletonWithDefaultSettings()
    {
        var provider = new ServiceCollection().AddCloudflare().BuildServiceProvider();

        var builder = Assert.Single(provider.GetServices<IAdaptiveImageUrlBuilder>());
        Assert.Same(builder, provider.GetRequiredService<IAdaptiveImageUrlBuilder>());
        // An unresized 20000x10000 image is expected to carry a 12000x6000 origin size in its
        // query.
        Assert.Equal("/cdn-cgi/image/f=auto/media/42?width=12000&height=6000", builder.GetImageUrl(Render(20000, 10000)));
    }

    /// <summary>
    /// Quality 0 and 100 appear as q, but 101 and -1 are dropped. A thumbnail without quality
    /// expects q=85, and thumbnails expect sharpen=2 instead of 1.
    /// </summary>
    [Theory]
    [InlineData(null, false, "f=auto,w=400,sharpen=1")]
    [InlineData(0, false, "f=auto,q=0,w=400,sharpen=1")]
    [InlineData(100, false, "f=auto,q=100,w=400,sharpen=1")]
    [InlineData(101, false, "f=auto,w=400,sharpen=1")]
    [InlineData(-1, false, "f=auto,w=400,sharpen=1")]
    [InlineData(null, true, "f=auto,q=85,w=400,sharpen=2")]
    [InlineData(60, true, "f=auto,q=60,w=400,sharpen=2")]
    public void ResizedUrlCarriesQualityWidthAndSharpen(int? quality, bool thumbnail, string options)
    {
        var renderSettings = Render();
        renderSettings.ResizeToWidth(400);
        renderSettings.Quality = quality;
        renderSettings.Thumbnail = thumbnail;

        Assert.Equal($"/cdn-cgi/image/{options}/media/42", Builder().GetImageUrl(renderSettings));
    }

    [Fact]
    public void ResizeOverMaxDimensionIsCapped()
    {
        var renderSettings = Render();
        renderSettings.ResizeToWidth(800);

        // ResizeToWidth(800) gives 800x400; with MaxDimension 300, w=300 and a 300x150 query are
        // expected.
        Assert.Equal("/cdn-cgi/image/f=auto,w=300,sharpen=1/media/42?width=300&height=150",
            Builder(new CloudflareSettings { MaxDimension = 300 }).GetImageUrl(renderSettings));
    }

    [Fact]
    public void ExplicitCropBecomesTrim()
    {
        var renderSettings = Render();
        renderSettings.Cropping.Left = 100;
        renderSettings.Cropping.Top = 50;
        renderSettings.Cropping.Right = 900;

        // Top is 50, both side distances are 100 (left 100, right 1000-900), and the unset bottom
        // gives 0.
        Assert.Equal("/cdn-cgi/image/f=auto,trim=50;100;0;100/media/42", Builder().GetImageUrl(renderSettings));
    }

    /// <summary>
    /// An unset X beside a set Y expects 0.0. Resizing to height 200 gives 400x200 dimensions, and
    /// the expected box is 200x200, not the 400x400 crop size.
    /// </summary>
    [Theory]
    [InlineData(0.5, 0.25, 0, "w=400,h=400,g=0.5x0.25")]
    [InlineData(null, null, 0, "w=400,h=400,g=auto")]
    [InlineData(null, 1.0, 200, "w=200,h=200,g=0.0x1.0")]
    public void ProportionalCropCoversWithGravity(double? focalX, double? focalY, int height, string options)
    {
        var renderSettings = Render();
        renderSettings.Image.FocalPointX = focalX;
        renderSettings.Image.FocalPointY = focalY;
        renderSettings.Cropping.Width = 400;
        renderSettings.Cropping.Height = 400;
        if (height > 0) renderSettings.ResizeToHeight(height);

        Assert.Equal($"/cdn-cgi/image/f=auto,fit=cover,{options},sharpen=1/media/42", Builder().GetImageUrl(renderSettings));
    }

    /// <summary>
    /// Expected origins are 12000x8000 for 30000x20000 and 10000x10000 for 13000x13000. In the
    /// third case the scale is 12000/20000 = 0.6, so 2000 px cut from each side becomes 1200.
    /// </summary>
    [Theory]
    [InlineData(30000, 20000, null, null, "f=auto/media/42?width=12000&height=8000")]
    [InlineData(13000, 13000, null, null, "f=auto/media/42?width=10000&height=10000")]
    [InlineData(20000, 10000, 2000, 18000, "f=auto,trim=0;1200;0;1200/media/42?width=12000&height=6000")]
    public void OriginSizeStaysWithinLimitsAndCropsFollowIt(int width, int height, int? left, int? right, string url)
    {
        var renderSettings = Render(width, height);
        renderSettings.Cropping.Left = left;
        renderSettings.Cropping.Right = right;

        Assert.Equal($"/cdn-cgi/image/{url}", Builder().GetImageUrl(renderSettings));
    }

    [Fact]
    public void HostNamesMakeTheUrlAbsoluteAndTheOriginRemote()
    {
        var settings = new CloudflareSettings { SiteHostname = "www.example.com", ImagesHostname = "images.example.com" };

        // The site host prefixes the URL, and the origin becomes an https URL on the images host.
        Assert.Equal("https://www.example.com/cdn-cgi/image/f=auto/https://images.example.com/media/42", Builder(settings).GetImageUrl(Render()));
    }

    [Fact]
    public void DisabledAddonFallsBackToTheDefaultUrl()
    {
        var renderSettings = Render();
        renderSettings.ResizeToWidth(400);
        renderSettings.Cropping.Left = 100;
        renderSettings.Quality = 80;

        AddonSettings.Enabled = false;
        try
        {
            // Matches DefaultUrlBuilder: unset top, right and bottom become 0, 1000 and 500.
            Assert.Equal("/media/42?width=400&height=200&crop=100,0,1000,500&quality=80", Builder().GetImageUrl(renderSettings));
        }
        finally
        {
            AddonSettings.Enabled = true;
        }
    }

    [Fact]
    public void ImageWithoutIdOrProviderIsRejected()
    {
        // An empty id expects an empty string, while a whitespace provider expects
        // ArgumentException.
        Assert.Equal(string.Empty, Builder().GetImageUrl(Render(id: "")));
        Assert.Throws<ArgumentException>(() => Builder().GetImageUrl(Render(provider: " ")));
    }
}
