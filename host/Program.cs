/*
 * Starts the ABP application and then serves the pouring-order record API over HTTP. Each request
 * first passes one middleware, which sets the scoped current user from the X-User-Id header and
 * wraps the whole request in one database transaction. Endpoints pass their route, query or body
 * values straight to IPouringOrderRecordAppService. HostModule points the DbContext at the Default
 * SQLite connection string and builds the schema at start-up.
 */
using Microsoft.EntityFrameworkCore;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;
using Volo.Abp.Users;
using Zalvotia.Ics.PouringOrder;
using Zalvotia.Ics.PouringOrder.EntityFrameworkCore;
using Zalvotia.Ics.PouringOrder.Records;
using Zalvotia.Ics.PouringOrder.Records.Dtos;

var builder = WebApplication.CreateBuilder(args);
var abpApplication = await builder.Services.AddApplicationAsync<HostModule>();
var app = builder.Build();
await abpApplication.InitializeAsync(app.Services);

app.Use(async (context, next) =>
{
    // A missing or malformed header leaves Id null, and the tests expect such calls to get a 401.
    context.RequestServices.GetRequiredService<CurrentUser>().Id =
        Guid.TryParse(context.Request.Headers["X-User-Id"], out var userId) ? userId : null;
    // The request's DbContext commits only after the endpoint returns without throwing. On any
    // exception the transaction is disposed uncommitted and rolled back, so a failed request
    // leaves no partial writes, even though each repository call saves on its own.
    await using var transaction = await context.RequestServices.GetRequiredService<DbContext>().Database.BeginTransactionAsync();
    try { await next(); await transaction.CommitAsync(); }
    catch (Exception exception) when (exception is UserFriendlyException or EntityNotFoundException or UnauthorizedAccessException)
    {
        // Only these three exception types become JSON errors. Any other exception propagates
        // after the rollback.
        context.Response.StatusCode = exception switch { UserFriendlyException => 403, EntityNotFoundException => 404, _ => 401 };
        await context.Response.WriteAsJsonAsync(new { error = new { message = exception.Message } });
    }
});

var records = app.MapGroup("/api/app/pouring-order-record");
records.MapGet("/{id}", (Guid id, IPouringOrderRecordAppService service) => service.GetAsync(id));
// When the query string leaves them out, paging falls back to skipping 0 and taking 10.
records.MapGet("/", (string? queryType, int? skipCount, int? maxResultCount, IPouringOrderRecordAppService service) =>
    service.GetListAsync(new() { QueryType = queryType, SkipCount = skipCount ?? 0, MaxResultCount = maxResultCount ?? 10 }));
records.MapPost("/", (CreatePouringOrderRecordDto input, IPouringOrderRecordAppService service) => service.CreateAsync(input));
records.MapPut("/{id}", (Guid id, UpdatePouringOrderRecordDto input, IPouringOrderRecordAppService service) => service.UpdateAsync(id, input));
records.MapDelete("/{id}", (Guid id, IPouringOrderRecordAppService service) => service.DeleteAsync(id));
records.MapPut("/{id}/quality", (Guid id, UpdatePouringOrderRecordQualityDto input, IPouringOrderRecordAppService service) => service.UpdateQualityAsync(id, input));
records.MapPut("/{id}/security", (Guid id, UpdatePouringOrderRecordSecurityDto input, IPouringOrderRecordAppService service) => service.UpdateSecurityAsync(id, input));

app.Run();

[DependsOn(typeof(PouringOrderApplicationModule))]
public class HostModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context) =>
        context.Services.AddDbContext<DbContext, PouringOrderDbContext>((provider, options) =>
            options.UseSqlite(provider.GetRequiredService<IConfiguration>().GetConnectionString("Default")));

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        // The DbContext is registered as scoped, so resolving it here needs a scope of its own.
        scope.ServiceProvider.GetRequiredService<DbContext>().Database.EnsureCreated();
    }
}
