/*
 * Process-wide static switch that stays true until a caller sets it false.
 */
namespace AdaptiveImages.Configuration;

public static class AddonSettings
{
    public static bool Enabled { get; set; } = true;
}
