/*
 * Declares an ABP module that adds no configuration of its own.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.PouringOrder;

public class PouringOrderApplicationContractsModule : AbpModule;
