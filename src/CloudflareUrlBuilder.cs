/*
 * Builds a Cloudflare image-transformation URL whose path is a comma-separated option list
 * followed by the origin image path. GetImageUrl checks that the add-on is on and that the image
 * has an id and a provider. It then gathers format, quality, crop, gravity, width and sharpen
 * options in the order they are added. Last, it asks the default builder for the uncropped origin
 * path at the size CloudflareOriginalImageSettings allows.
 */
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Delivery;
using AdaptiveImages.Rendering;
using EPiServer.Logging;
using System;
using System.Collections.Generic;

namespace AdaptiveImages.Cloudflare;

internal class CloudflareUrlBuilder : IAdaptiveImageUrlBuilder
{
    /// <summary>
    /// Shared by every instance; serves both the disabled fallback and the origin path.
    /// </summary>
    static readonly DefaultUrlBuilder _defaultUrlBuilder = new DefaultUrlBuilder();

    private readonly CloudflareSettings _settings;
    private readonly ILogger _logger = LogManager.GetLogger(typeof(CloudflareUrlBuilder));

    public CloudflareUrlBuilder(CloudflareSettings settings)
    {
        _settings = settings;
    }

    public virtual string GetImageUrl(ImageRenderSettings renderSettings)
    {
        if (!AddonSettings.Enabled)
        {
            _logger.Warning("Adaptive Images is disabled, falling back to default URL builder");
            return _defaultUrlBuilder.GetImageUrl(renderSettings);
        }

        if (string.IsNullOrWhiteSpace(renderSettings.Image.Id))
        {
            return string.Empty;
        }

        if (string.IsNullOrWhiteSpace(renderSettings.Image.Provider))
        {
            throw new ArgumentException("No image provider specified");
        }

        List<string> parameters = new() { "f=auto" };

        // Writes 85 back into the caller's settings object, not just into the URL.
        if (renderSettings.Thumbnail && renderSettings.Quality is null) renderSettings.Quality = 85;
        
        // A null or out-of-range quality fails the pattern, and no q option is sent.
        if (renderSettings.Quality is var qualitySetting and >= 0 and <= 100)
        {
            parameters.Add($"q={qualitySetting}");
        }

        var cloudflareImageSettings = CloudflareOriginalImageSettings.Create(renderSettings, _settings);

        bool outputFixedSize = false;

        if (renderSettings.Cropped)
        {
            if (renderSettings.Cropping.ExplicitCoordinates)
            {
                parameters.Add($"trim={cloudflareImageSettings.TrimTop};{cloudflareImageSettings.TrimRight};{cloudflareImageSettings.TrimBottom};{cloudflareImageSettings.TrimLeft}");
            }
            else
            {
                // Set so that the plain width option below is not added a second time.
                outputFixedSize =  true;
                parameters.Add("fit=cover");
                parameters.Add($"w={cloudflareImageSettings.CropWidth}");
                parameters.Add($"h={cloudflareImageSettings.CropHeight}");

                // Gravity takes the focal point as fractions, for example g=0.5x0.25; without a
                // focal point, g=auto lets the service choose.
                if (renderSettings.Image.HasFocalPoint())
                {
                    var (x, y) = renderSettings.GetRelativeFocalPoint();

                    parameters.Add($"g={x}x{y}");
                }
                else
                {
                    parameters.Add("g=auto");
                }
            }
        }

        if (renderSettings.Resized && !outputFixedSize)
        {
            parameters.Add($"w={Math.Min(renderSettings.Dimensions.Width, _settings.MaxDimension)}");
        }

        var originRenderSettings = new ImageRenderSettings(renderSettings.Image);

        if (renderSettings.Resized || ((renderSettings.Cropped && !renderSettings.Cropping.ExplicitCoordinates) || originRenderSettings.Resized))
        {
            parameters.Add($"sharpen={(renderSettings.Thumbnail ? 2 : 1)}");
        }

        // The crop travels in the options, so the origin image is requested whole.
        originRenderSettings.ResetCropping();

        if (cloudflareImageSettings.Scaled)
        {
            originRenderSettings.ResizeToWidth(cloudflareImageSettings.Width);
            originRenderSettings.ResizeToHeight(cloudflareImageSettings.Height);
        }

        string innerUrl = _defaultUrlBuilder.GetImageUrl(originRenderSettings);

        if (!string.IsNullOrWhiteSpace(_settings.ImagesHostname))
        {
            innerUrl = $"/https://{_settings.ImagesHostname}{innerUrl}";
        }

        return $"{(!string.IsNullOrWhiteSpace(_settings.SiteHostname) ? "https://" + _settings.SiteHostname : "")}/cdn-cgi/image/{string.Join(',', parameters)}{innerUrl}";
    }
}
