/*
 * Reports a focal point when either coordinate is set.
 */
using AdaptiveImages.Models;

namespace AdaptiveImages.Core;

public static class SingleImageExtensions
{
    public static bool HasFocalPoint(this SingleImage image) => image.FocalPointX.HasValue || image.FocalPointY.HasValue;
}
