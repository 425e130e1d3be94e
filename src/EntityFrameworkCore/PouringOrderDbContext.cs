/*
 * Maps the pouring-order record and the project, unit, part, component and user entities into one
 * EF Core model. This lets repositories reach them through Set<T>() and lets EnsureCreated make
 * their tables.
 */
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.Identity;
using Zalvotia.Ics.Cpm.InventoryManagement;
using Zalvotia.Ics.PouringOrder.Records;
using Zalvotia.Ics.ProjectManagement.Projects;

namespace Zalvotia.Ics.PouringOrder.EntityFrameworkCore;

public class PouringOrderDbContext(DbContextOptions<PouringOrderDbContext> options) : DbContext(options)
{
    protected override void OnModelCreating(ModelBuilder builder)
    {
        // Records with IsDeleted set drop out of every query, including lookups by id, so a
        // deleted record answers 404.
        builder.Entity<PouringOrderRecord>().HasQueryFilter(x => !x.IsDeleted);
        builder.Entity<CpmComponent>();
        builder.Entity<ProjectInfo>();
        builder.Entity<UnitProject>();
        builder.Entity<PartProject>();
        builder.Entity<IdentityUser>();
    }
}

public class EfCorePouringOrderRecordRepository(IServiceProvider serviceProvider) : EfCoreRepository<PouringOrderRecord, Guid>(serviceProvider), IPouringOrderRecordRepository;
