/*
 * Host names and size limits read by the Cloudflare URL builder and sizing code.
 */
namespace AdaptiveImages.Cloudflare;

public class CloudflareSettings
{
    public string SiteHostname { get; set; }

    public string? ImagesHostname { get; set; }

    public int MaxDimension { get; set; } = 12_000;

    /// <summary>
    /// Counted in megapixels.
    /// </summary>
    public int MaxArea { get; set; } = 100;

    public int MaxFilesize { get; set; } = 10;
}
