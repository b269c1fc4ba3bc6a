/*
 * Works out how large an image to request from the origin and which crop values to send, keeping
 * the output within the configured area and dimension limits. Create builds an instance at the
 * original size, which runs AdjustCropSettings once. It then shrinks Width and Height to the
 * MaxArea budget and to MaxDimension, and reruns AdjustCropSettings on that size. Trim
 * values serve explicit-coordinate crops and CropWidth/CropHeight serve proportional crops, and
 * the URL builder reads one set or the other.
 */
using AdaptiveImages.Models;
using AdaptiveImages.Rendering;
using System;

namespace AdaptiveImages.Cloudflare;

internal class CloudflareOriginalImageSettings
{
    private readonly SingleImage _originalImage;

    /// <summary>
    /// Starts at the original size, so any trim computed here uses a ratio of 1; Create later
    /// overwrites the size.
    /// </summary>
    private CloudflareOriginalImageSettings(ImageRenderSettings renderSettings, CloudflareSettings settings)
    {
        _originalImage = renderSettings.Image;
        Width = _originalImage.Width;
        Height = _originalImage.Height;

        AdjustCropSettings(this, renderSettings);
    }

    /// <summary>
    /// Rescales the crop to the instance's current Width and Height. Explicit coordinates become
    /// trims measured inward from each edge, with a missing right or bottom taken as the image
    /// edge: for a 1000-wide image scaled to 500 with Left 100 and Right 900, TrimLeft is 50 and
    /// TrimRight is 500 − 450 = 50. Other crops become a target size that keeps the crop's
    /// proportions, capped by the requested dimensions and by the crop's own size.
    /// </summary>
    private static void AdjustCropSettings(CloudflareOriginalImageSettings cloudflareImageSettings, ImageRenderSettings renderSettings)
    {
        if (renderSettings.Cropped)
        {
            int actualCroppedWidth, actualCroppedHeight;
            if (renderSettings.Cropping.ExplicitCoordinates)
            {
                var widthRatio = cloudflareImageSettings.Width / (double)renderSettings.Image.Width;
                var heightRatio = cloudflareImageSettings.Height / (double)renderSettings.Image.Height;

                var left = (int)Math.Round(renderSettings.Cropping.Left.GetValueOrDefault() * widthRatio, MidpointRounding.ToZero);
                var top = (int)Math.Round(renderSettings.Cropping.Top.GetValueOrDefault() * heightRatio, MidpointRounding.ToZero);
                var right = (int)Math.Round((renderSettings.Cropping.Right ?? renderSettings.Image.Width) * widthRatio, MidpointRounding.ToZero);
                var bottom = (int)Math.Round((renderSettings.Cropping.Bottom ?? renderSettings.Image.Height) * heightRatio, MidpointRounding.ToZero);

                cloudflareImageSettings.TrimLeft = left;
                cloudflareImageSettings.TrimTop = top;
                cloudflareImageSettings.TrimRight = cloudflareImageSettings.Width - right;
                cloudflareImageSettings.TrimBottom = cloudflareImageSettings.Height - bottom;
                return;
            }

            var croppedProportions = renderSettings.Cropping.Width / (double)renderSettings.Cropping.Height;

            (actualCroppedWidth, actualCroppedHeight) = GetValidDimensions(cloudflareImageSettings.Width, cloudflareImageSettings.Height, croppedProportions);

            if (actualCroppedWidth > renderSettings.Dimensions.Width)
            {
                actualCroppedWidth = renderSettings.Dimensions.Width;
                actualCroppedHeight = (int)Math.Round(actualCroppedWidth / croppedProportions, MidpointRounding.AwayFromZero);
            }

            if (actualCroppedHeight > renderSettings.Dimensions.Height)
            {
                actualCroppedHeight = renderSettings.Dimensions.Height;
                actualCroppedWidth = (int)Math.Round(actualCroppedHeight * croppedProportions, MidpointRounding.AwayFromZero);
            }

            cloudflareImageSettings.CropWidth = Math.Min(actualCroppedWidth, renderSettings.Cropping.Width);
            cloudflareImageSettings.CropHeight = Math.Min(actualCroppedHeight, renderSettings.Cropping.Height);
        }
    }

    /// <summary>
    /// Finds the size with the same area as width × height but the given proportions, never taller
    /// than height; 4000×3000 at proportions 1 gives height min(3464, 3000) = 3000 and width 3000.
    /// </summary>
    private static (int width, int height) GetValidDimensions(int width, int height, double proportions)
    {
        int actualHeight = (int)Math.Min(Math.Round(Math.Sqrt((width * height) / proportions)), height);
        var actualWidth = (int)Math.Round(actualHeight * proportions);
        return (actualWidth, actualHeight);
    }

    /// <summary>
    /// Turns a megapixel budget into the largest size with the given proportions; 100 at
    /// proportions 2 gives height √50,000,000 ≈ 7071 and width 14142.
    /// </summary>
    private static (int width, int height) GetValidDimensions(double maxArea, double proportions)
    {
        int actualHeight = (int)Math.Round(Math.Sqrt((maxArea * (1_000_000)) / proportions));
        var actualWidth = (int)Math.Round(actualHeight * proportions);
        return (actualWidth, actualHeight);
    }

    public static CloudflareOriginalImageSettings Create(ImageRenderSettings renderSettings, CloudflareSettings settings)
    {
        var imageSettings = new CloudflareOriginalImageSettings(renderSettings, settings);

        var proportions = renderSettings.Image.Width / (double)renderSettings.Image.Height;
        (int actualWidth, int actualHeight) = GetValidDimensions(settings.MaxArea, proportions);

        imageSettings.Height = Math.Min(actualHeight, renderSettings.Image.Height);
        imageSettings.Width = Math.Min(actualWidth, renderSettings.Image.Width);

        // With the default limits a 20000×10000 image ends at 12000×6000, within the 14142×7071
        // area result.
        if (imageSettings.Width > settings.MaxDimension)
        {
            imageSettings.Width = settings.MaxDimension;
            imageSettings.Height = (int)Math.Round(settings.MaxDimension / proportions, MidpointRounding.AwayFromZero);
        }
        if (imageSettings.Height > settings.MaxDimension)
        {
            imageSettings.Height = settings.MaxDimension;
            imageSettings.Width = (int)Math.Round(settings.MaxDimension * proportions, MidpointRounding.AwayFromZero);
        }

        if (imageSettings.Scaled)
        {
            AdjustCropSettings(imageSettings, renderSettings);
        }

        return imageSettings;
    }

    public int Width { get; private set; }
    public int Height { get; private set; }
    public int? TrimTop { get; private set; }
    public int? TrimBottom { get; private set; }
    public int? TrimLeft { get; private set; }
    public int? TrimRight { get; private set; }
    public int? CropWidth { get; private set; }
    public int? CropHeight { get; private set; }
    /// <summary>
    /// True when any clamp changed the size; the URL builder then asks the origin for this size.
    /// </summary>
    public bool Scaled => this.Width != _originalImage.Width || this.Height != _originalImage.Height;
    /// <summary>
    /// Null trims compare as false, so this stays false for proportional crops.
    /// </summary>
    public bool Cropped => this.TrimTop > 0 || this.TrimBottom > 0 || this.TrimLeft > 0 || this.TrimRight > 0;
}
