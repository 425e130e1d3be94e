/*
 * An ABP module whose only setup is registering ASP.NET Core localization services.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.PouringOrder;

public class PouringOrderDomainModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context) => context.Services.AddLocalization();
}
