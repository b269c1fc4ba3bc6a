/*
 * Builds a fallback URL from render settings. Each part that is set adds one query pair, in a
 * fixed order: size, then crop, then quality. The pairs are joined with '&' after the escaped
 * provider and id path.
 */
using AdaptiveImages.Rendering;
using System;
using System.Collections.Generic;

namespace AdaptiveImages.Delivery;

/// <summary>
/// Builds the site-relative path /{provider}/{id}, with the size, crop and quality in the query.
/// </summary>
public class DefaultUrlBuilder : IAdaptiveImageUrlBuilder
{
    public string GetImageUrl(ImageRenderSettings renderSettings)
    {
        var image = renderSettings.Image;
        var cropping = renderSettings.Cropping;
        List<string> query = new();

        // Resized compares Dimensions with the image's own size, so resizing to the original size
        // adds no width or height pair.
        if (renderSettings.Resized)
        {
            query.Add($"width={renderSettings.Dimensions.Width}&height={renderSettings.Dimensions.Height}");
        }

        if (cropping.ExplicitCoordinates)
        {
            // Unset edges fall back to the full image. For example, Left 100 alone on a 1000x500
            // image gives crop=100,0,1000,500.
            query.Add($"crop={cropping.Left ?? 0},{cropping.Top ?? 0},{cropping.Right ?? image.Width},{cropping.Bottom ?? image.Height}");
        }
        else if (renderSettings.Cropped)
        {
            query.Add($"crop={cropping.Width}x{cropping.Height}");
        }

        if (renderSettings.Quality is not null)
        {
            query.Add($"quality={renderSettings.Quality}");
        }

        var path = $"/{Uri.EscapeDataString(image.Provider)}/{Uri.EscapeDataString(image.Id)}";
        // With no pairs, the bare path is returned without a trailing '?'.
        return query.Count == 0 ? path : $"{path}?{string.Join('&', query)}";
    }
}
