/*
 * Pairs one image with the output size, crop, quality and thumbnail flag to render it with.
 * Dimensions start at the image's own size and change only through the two resize methods, which
 * keep the aspect ratio. Resized and Cropped are recomputed from the current state on every read.
 */
using AdaptiveImages.Models;
using System;
using System.Drawing;

namespace AdaptiveImages.Rendering;

public class ImageRenderSettings
{
    public ImageRenderSettings(SingleImage image)
    {
        Image = image;
        Dimensions = new Size(image.Width, image.Height);
    }

    public SingleImage Image { get; }

    public Size Dimensions { get; private set; }

    public bool Resized => Dimensions.Width != Image.Width || Dimensions.Height != Image.Height;

    public bool Thumbnail { get; set; }

    public int? Quality { get; set; }

    public ImageCropping Cropping { get; private set; } = new ImageCropping();

    public bool Cropped => Cropping.ExplicitCoordinates || (Cropping.Width > 0 && Cropping.Height > 0);

    public void ResizeToWidth(int width)
    {
        // A 1000x500 image resized to width 400 gets height 400*500/1000 = 200. Half values round
        // up, so width 3 gives 1.5, which becomes 2.
        Dimensions = new Size(width, (int)Math.Round(width * Image.Height / (double)Image.Width, MidpointRounding.AwayFromZero));
    }

    public void ResizeToHeight(int height)
    {
        Dimensions = new Size((int)Math.Round(height * Image.Width / (double)Image.Height, MidpointRounding.AwayFromZero), height);
    }

    public void ResetCropping()
    {
        // A new object is assigned, so references taken earlier from Cropping keep their old
        // values.
        Cropping = new ImageCropping();
    }
}
