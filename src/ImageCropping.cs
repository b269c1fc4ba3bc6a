namespace AdaptiveImages.Rendering;

public class ImageCropping
{
    /// <summary>
    /// Pixels of the original image.
    /// </summary>
    public int? Left { get; set; }
    public int? Top { get; set; }
    public int? Right { get; set; }
    public int? Bottom { get; set; }

    /// <summary>
    /// The crop's size, for a proportional crop.
    /// </summary>
    public int Width { get; set; }
    public int Height { get; set; }

    public bool ExplicitCoordinates => Left.HasValue || Top.HasValue || Right.HasValue || Bottom.HasValue;
}
