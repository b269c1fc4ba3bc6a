/*
 * Extension helpers that turn crop and focal-point positions into fractional strings for URL
 * options, formatted with the invariant culture so the decimal separator is always a period.
 */
using AdaptiveImages.Core;
using AdaptiveImages.Rendering;
using System.Collections.Generic;
using System.Globalization;

namespace AdaptiveImages.Cloudflare
{
    internal static class CloudflareUrlHelpers
    {
        /// <summary>
        /// At least one decimal place is kept, so 1 prints as 1.0 and 0.25 as 0.25.
        /// </summary>
        const string DECIMAL_FORMAT = "0.0############################"; //0.0....#

        public static (string x, string y) GetRelativeCropPoints(this ImageRenderSettings renderSettings)
        {
            // Left divided by the image width in decimal arithmetic; a missing Left counts as 0,
            // so 250 of 1000 gives 0.25.
            var x = ((decimal)renderSettings.Cropping.Left.GetValueOrDefault() / renderSettings.Image.Width).ToNormalizedDoubleString();
            var y = ((decimal)renderSettings.Cropping.Top.GetValueOrDefault() / renderSettings.Image.Height).ToNormalizedDoubleString();

            return (x, y);
        }


        public static (string x, string y) GetRelativeFocalPoint(this ImageRenderSettings renderSettings)
        {
            // A missing focal coordinate becomes 0.0.
            var x = renderSettings.Image.FocalPointX.GetValueOrDefault().ToNormalizedDoubleString();
            var y = renderSettings.Image.FocalPointY.GetValueOrDefault().ToNormalizedDoubleString();

            return (x, y);
        }

        private static string ToNormalizedDoubleString(this decimal value)
        {
            return value.ToString(DECIMAL_FORMAT, CultureInfo.InvariantCulture);
        }

        private static string ToNormalizedDoubleString(this double value)
        {
            return value.ToString(DECIMAL_FORMAT, CultureInfo.InvariantCulture);
        }
    }
}
