namespace AdaptiveImages.Models;

public class SingleImage
{
    public string Id { get; set; } = string.Empty;

    public string Provider { get; set; } = string.Empty;

    public int Width { get; set; }

    public int Height { get; set; }

    /// <summary>
    /// Fractions 0..1 of the image's width and height.
    /// </summary>
    public double? FocalPointX { get; set; }

    public double? FocalPointY { get; set; }
}
