// Stand-in for Volo.Abp.Identity.
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;

namespace Volo.Abp.Identity;

public class IdentityUser : Entity<Guid>
{
    /// <summary>
    /// Only Name exists here, whereas ABP's IdentityUser also has UserName, Email and more.
    /// </summary>
    public string? Name { get; set; }
}

public interface IIdentityUserRepository : IRepository<IdentityUser, Guid>;

public class EfCoreIdentityUserRepository(IServiceProvider serviceProvider) : EfCoreRepository<IdentityUser, Guid>(serviceProvider), IIdentityUserRepository;
