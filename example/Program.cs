/*
 * Does the host's part: registers the Cloudflare builder, builds an image and its render
 * settings from the arguments, and prints the URL.
 */
using AdaptiveImages.Cloudflare;
using AdaptiveImages.Configuration;
using AdaptiveImages.Delivery;
using AdaptiveImages.Models;
using AdaptiveImages.Rendering;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Globalization;

// Returns the argument after the given flag, or null when the flag is absent or is the last
// argument. For example, "--id 42" gives "42".
string? Option(string name) => Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;
// Null or empty text gives null; any other text must be an invariant integer, or int.Parse throws.
int? Number(string? text) => string.IsNullOrEmpty(text) ? null : int.Parse(text, CultureInfo.InvariantCulture);

// The --site value is passed with '!', so it is null when the flag is missing.
var urlBuilder = new ServiceCollection()
    .AddCloudflare(new CloudflareSettings { SiteHostname = Option("--site")!, ImagesHostname = Option("--images") })
    .BuildServiceProvider()
    .GetRequiredService<IAdaptiveImageUrlBuilder>();

// Sets the static flag before GetImageUrl runs at the end.
if (Array.IndexOf(args, "--disabled") >= 0) AddonSettings.Enabled = false;

// --size is required as WIDTHxHEIGHT, such as 1000x500; if it is missing, Split is called on null
// and throws.
var size = Option("--size")!.Split('x');
var image = new SingleImage { Provider = Option("--provider") ?? "", Id = Option("--id") ?? "", Width = Number(size[0])!.Value, Height = Number(size[1])!.Value };
// The list pattern matches exactly two parts; any other count leaves the focal point unset.
if (Option("--focal")?.Split(',') is [var focalX, var focalY])
{
    image.FocalPointX = double.Parse(focalX, CultureInfo.InvariantCulture);
    image.FocalPointY = double.Parse(focalY, CultureInfo.InvariantCulture);
}

var renderSettings = new ImageRenderSettings(image) { Thumbnail = Array.IndexOf(args, "--thumbnail") >= 0, Quality = Number(Option("--quality")) };
// If both flags are given, height runs last and wins. On a 1000x500 image, --width 400 gives
// 400x200, then --height 100 gives 200x100.
if (Number(Option("--width")) is int width) renderSettings.ResizeToWidth(width);
if (Number(Option("--height")) is int height) renderSettings.ResizeToHeight(height);
// Needs exactly four comma parts; an empty part, as in "100,,,", leaves that edge null.
if (Option("--crop")?.Split(',') is [var left, var top, var right, var bottom])
{
    renderSettings.Cropping.Left = Number(left);
    renderSettings.Cropping.Top = Number(top);
    renderSettings.Cropping.Right = Number(right);
    renderSettings.Cropping.Bottom = Number(bottom);
}
if (Option("--crop-size")?.Split('x') is [var cropWidth, var cropHeight])
{
    renderSettings.Cropping.Width = Number(cropWidth)!.Value;
    renderSettings.Cropping.Height = Number(cropHeight)!.Value;
}

Console.WriteLine(urlBuilder.GetImageUrl(renderSettings));
