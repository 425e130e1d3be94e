// Stand-in for Volo.Abp.Ddd.Application.
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.Modularity;
using Volo.Abp.Users;

namespace Volo.Abp.Application.Services
{
    public abstract class ApplicationService : IApplicationService
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; }
        protected Type? LocalizationResource { get; set; }
        protected Type? ObjectMapperContext { get; set; }
        /// <summary>
        /// ObjectMapper here is AutoMapper's IMapper, whereas ABP exposes its own IObjectMapper.
        /// </summary>
        protected IMapper ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IMapper>();
        /// <summary>
        /// CurrentUser is a concrete class here, whereas ABP exposes ICurrentUser.
        /// </summary>
        protected CurrentUser CurrentUser => LazyServiceProvider.LazyGetRequiredService<CurrentUser>();
        protected AsyncQueryableExecuter AsyncExecuter { get; } = new();
    }

    public abstract class CrudAppService<TEntity, TGetOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>(IRepository<TEntity, TKey> repository)
        : ApplicationService, ICrudAppService<TGetOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        where TGetListInput : PagedAndSortedResultRequestDto
    {
        protected virtual string? GetPolicyName { get; set; }
        protected virtual string? GetListPolicyName { get; set; }
        protected virtual string? CreatePolicyName { get; set; }
        protected virtual string? UpdatePolicyName { get; set; }
        protected virtual string? DeletePolicyName { get; set; }

        public virtual async Task<TGetOutputDto> GetAsync(TKey id)
        {
            CheckPolicy(GetPolicyName);
            return await MapToGetOutputDtoAsync(await repository.GetAsync(id));
        }

        public virtual async Task<PagedResultDto<TGetOutputDto>> GetListAsync(TGetListInput input)
        {
            CheckPolicy(GetListPolicyName);
            var query = await CreateFilteredQueryAsync(input);
            // Unlike ABP, this stub applies no sorting step before paging.
            var entities = await query.Skip(input.SkipCount).Take(input.MaxResultCount).ToListAsync();
            return new PagedResultDto<TGetOutputDto>(await query.CountAsync(), await MapToGetListOutputDtosAsync(entities));
        }

        public virtual async Task<TGetOutputDto> CreateAsync(TCreateInput input)
        {
            CheckPolicy(CreatePolicyName);
            return await MapToGetOutputDtoAsync(await repository.InsertAsync(ObjectMapper.Map<TCreateInput, TEntity>(input)));
        }

        public virtual async Task<TGetOutputDto> UpdateAsync(TKey id, TUpdateInput input)
        {
            CheckPolicy(UpdatePolicyName);
            return await MapToGetOutputDtoAsync(await repository.UpdateAsync(ObjectMapper.Map(input, await repository.GetAsync(id))));
        }

        public virtual async Task DeleteAsync(TKey id)
        {
            CheckPolicy(DeletePolicyName);
            await repository.DeleteAsync(id);
        }

        protected virtual Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input) => repository.GetQueryableAsync();

        protected virtual Task<TGetOutputDto> MapToGetOutputDtoAsync(TEntity entity) => Task.FromResult(ObjectMapper.Map<TEntity, TGetOutputDto>(entity));

        protected virtual Task<List<TGetOutputDto>> MapToGetListOutputDtosAsync(List<TEntity> entities) =>
            Task.FromResult(ObjectMapper.Map<List<TEntity>, List<TGetOutputDto>>(entities));

        /// <summary>
        /// This stub ignores the policy and only refuses calls that have no user id. ABP instead
        /// checks the named policy through its authorization service and skips the check when the
        /// name is empty.
        /// </summary>
        protected virtual void CheckPolicy(string? policyName)
        {
            if (CurrentUser.Id == null)
                throw new UnauthorizedAccessException($"{policyName} needs a signed-in user.");
        }
    }
}

namespace Volo.Abp.Application
{
    public class AbpDddApplicationModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context) =>
            context.Services.AddConventionalRegistrar(new ApplicationServiceConventionalRegistrar());
    }

    public class ApplicationServiceConventionalRegistrar : ConventionalRegistrarBase
    {
        public override void AddType(IServiceCollection services, Type type)
        {
            if (!type.IsAbstract && typeof(ApplicationService).IsAssignableFrom(type))
                foreach (var serviceType in GetExposedServiceTypes(type))
                    services.AddTransient(serviceType, provider =>
                    {
                        var service = (ApplicationService)ActivatorUtilities.CreateInstance(provider, type);
                        service.LazyServiceProvider = provider.GetRequiredService<IAbpLazyServiceProvider>();
                        return service;
                    });
        }
    }
}
