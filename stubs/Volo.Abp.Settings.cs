// Stand-in for Volo.Abp.Settings.
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Settings;

public interface ISettingProvider
{
    Task<string?> GetOrNullAsync(string name);
}

public class ConfigurationSettingProvider(IConfiguration configuration) : ISettingProvider, ITransientDependency
{
    /// <summary>
    /// Reads configuration alone and accepts any name. ABP also consults other value providers and
    /// requires the setting to be defined.
    /// </summary>
    public Task<string?> GetOrNullAsync(string name) => Task.FromResult(configuration["Settings:" + name]);
}
