/*
 * Registers one Cloudflare URL builder as the IAdaptiveImageUrlBuilder singleton, using default
 * settings when none are passed.
 */
using AdaptiveImages.Delivery;
using Microsoft.Extensions.DependencyInjection;

namespace AdaptiveImages.Cloudflare
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddCloudflare(this IServiceCollection services, CloudflareSettings settings = null)
        {
            settings ??= new CloudflareSettings();

            // The same instance serves every resolution.
            services.AddSingleton<IAdaptiveImageUrlBuilder>(new CloudflareUrlBuilder(settings));

            return services;
        }
    }
}
