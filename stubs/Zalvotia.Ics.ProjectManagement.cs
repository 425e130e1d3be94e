// Stand-in for the project management module.
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.ProjectManagement
{
    public class ProjectManagementApplicationModule : AbpModule;
}

namespace Zalvotia.Ics.ProjectManagement.Projects
{
    public class ProjectInfo : Entity<Guid>
    {
        public string? Name { get; set; }
    }

    public class UnitProject : Entity<Guid>
    {
        public string? Name { get; set; }
    }

    public class PartProject : Entity<Guid>
    {
        public string? Name { get; set; }
    }

    public interface IProjectInfoRepository : IRepository<ProjectInfo, Guid>;

    public interface IUnitProjectRepository : IRepository<UnitProject, Guid>;

    public interface IPartProjectRepository : IRepository<PartProject, Guid>;

    public class EfCoreProjectInfoRepository(IServiceProvider serviceProvider) : EfCoreRepository<ProjectInfo, Guid>(serviceProvider), IProjectInfoRepository;

    public class EfCoreUnitProjectRepository(IServiceProvider serviceProvider) : EfCoreRepository<UnitProject, Guid>(serviceProvider), IUnitProjectRepository;

    public class EfCorePartProjectRepository(IServiceProvider serviceProvider) : EfCoreRepository<PartProject, Guid>(serviceProvider), IPartProjectRepository;
}
