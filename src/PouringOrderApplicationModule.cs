/*
 * Declares the pouring order application module and its dependencies, including CPM, project
 * management and SMS modules, and sets up AutoMapper for it.
 */
using AutoMapper;
using Zalvotia.Abp.Sms;
using Zalvotia.Ics.Cpm;
using Zalvotia.Ics.ProjectManagement;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.AutoMapper;
using Volo.Abp.Application;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.PouringOrder
{
    [DependsOn(
        typeof(PouringOrderDomainModule),
        typeof(PouringOrderApplicationContractsModule),
        typeof(AbpDddApplicationModule),
        typeof(AbpAutoMapperModule))]
    [DependsOn(typeof(CpmApplicationModule))]
    [DependsOn(typeof(ProjectManagementApplicationModule))]
    [DependsOn(typeof(AbpSmsModule))]
    public class PouringOrderApplicationModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            // This context-specific mapper is the one selected by the ObjectMapperContext set in
            // the service base class.
            context.Services.AddAutoMapperObjectMapper<PouringOrderApplicationModule>();
            Configure<AbpAutoMapperOptions>(options =>
            {
                // With validation on, profile configuration is checked at startup, so unmapped
                // members fail there.
                options.AddMaps<PouringOrderApplicationModule>(validate: true);
            });
        }
    }
}
