// Stand-in for Volo.Abp.EntityFrameworkCore.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore;

public abstract class EfCoreRepository<TEntity, TKey>(IServiceProvider serviceProvider)
    : IRepository<TEntity, TKey>, ITransientDependency where TEntity : class
{
    protected DbContext DbContext => serviceProvider.GetRequiredService<DbContext>();

    /// <summary>
    /// includeDetails is ignored here, whereas ABP uses it to decide whether related details are
    /// loaded.
    /// </summary>
    public async Task<TEntity> GetAsync(TKey id, bool includeDetails = true) =>
        await DbContext.Set<TEntity>().FindAsync(id) ?? throw new EntityNotFoundException(typeof(TEntity), id);

    public Task<List<TEntity>> GetListAsync() => DbContext.Set<TEntity>().ToListAsync();

    public Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult<IQueryable<TEntity>>(DbContext.Set<TEntity>());

    public Task<TEntity> InsertAsync(TEntity entity) => SaveAsync(DbContext.Add(entity).Entity);

    public Task<TEntity> UpdateAsync(TEntity entity) => SaveAsync(DbContext.Update(entity).Entity);

    public async Task DeleteAsync(TKey id)
    {
        var entity = await GetAsync(id);
        if (entity is ISoftDelete)
            DbContext.Entry(entity).Property(nameof(ISoftDelete.IsDeleted)).CurrentValue = true;
        else
            DbContext.Remove(entity);
        await SaveAsync(entity);
    }

    /// <summary>
    /// Every change is saved at once here. ABP repositories save only when autoSave is set or the
    /// unit of work completes.
    /// </summary>
    private async Task<TEntity> SaveAsync(TEntity entity)
    {
        foreach (var handler in serviceProvider.GetServices<ILocalEventHandler<EntityChangedEventData<TEntity>>>())
            await handler.HandleEventAsync(new EntityChangedEventData<TEntity>(entity));
        await DbContext.SaveChangesAsync();
        return entity;
    }
}

public class AsyncQueryableExecuter
{
    public Task<T?> FirstOrDefaultAsync<T>(IQueryable<T> queryable) => queryable.FirstOrDefaultAsync();
}
