/*
 * Contract that turns render settings into one image URL string.
 */
using AdaptiveImages.Rendering;

namespace AdaptiveImages.Delivery;

public interface IAdaptiveImageUrlBuilder
{
    string GetImageUrl(ImageRenderSettings renderSettings);
}
