// Stand-in for the precast component (Cpm) module.
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.Modularity;
using Zalvotia.Ics.Cpm.Enums;

namespace Zalvotia.Ics.Cpm
{
    public class CpmApplicationModule : AbpModule;
}

namespace Zalvotia.Ics.Cpm.Enums
{
    public enum CpmComponentState
    {
        TestRoomCheckedUnSecurity,
        TestRoomChecked,
        SecurityCheckedYRK,
        SecurityCheckedYCK
    }
}

namespace Zalvotia.Ics.Cpm.InventoryManagement
{
    public class CpmComponent : Entity<Guid>
    {
        public bool PouringOrderState { get; set; }
        public CpmComponentState CpmComponentState { get; set; }
        public DateTime? CompleteTime { get; set; }
    }

    public interface ICpmComponentRepository : IRepository<CpmComponent, Guid>;

    public class EfCoreCpmComponentRepository(IServiceProvider serviceProvider) : EfCoreRepository<CpmComponent, Guid>(serviceProvider), ICpmComponentRepository;
}
