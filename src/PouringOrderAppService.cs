/*
 * Base class for the module's application services, binding their localization to the pouring
 * order resource and their object mapping to this module.
 */
using Zalvotia.Ics.PouringOrder.Localization;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.PouringOrder
{
    /* Inherit your application services from this class.
     */
    public abstract class PouringOrderAppService : ApplicationService
    {
        protected PouringOrderAppService()
        {
            LocalizationResource = typeof(PouringOrderResource);
            // Services deriving from this class resolve the object mapper registered for this
            // module type.
            ObjectMapperContext = typeof(PouringOrderApplicationModule);
        }
    }
}
