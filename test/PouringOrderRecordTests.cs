/*
 * Runs the whole API in process against a fresh SQLite file and drives it over HTTP. The class is
 * both the host factory and the SMS sender, so every outgoing message lands in _sent. Helpers add
 * the X-User-Id header, send the request and check the expected status.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Identity;
using Xunit;
using Zalvotia.Abp.Sms;
using Zalvotia.Ics.Cpm.InventoryManagement;
using Zalvotia.Ics.PouringOrder.Records;
using Zalvotia.Ics.PouringOrder.Records.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;
using static Zalvotia.Ics.Cpm.Enums.CpmComponentState;
using static Zalvotia.Ics.PouringOrder.Enums.PouringOrderCheckState;

namespace Zalvotia.Ics.PouringOrder.Tests;

public class PouringOrderRecordTests : WebApplicationFactory<Program>, ISmsSender
{
    private readonly List<SmsMessage> _sent = [];
    private readonly ProjectInfo _project = new() { Name = "Bridge" };
    private readonly UnitProject _unitProject = new() { Name = "Pier" };
    private readonly PartProject _partProject = new() { Name = "Beam" };
    private readonly IdentityUser _user = new() { Name = "Li" };

    /// <summary>
    /// Seeding starts the host. EF Core assigns each Guid key on Add, so the Ids that Input and
    /// Send read are set from here on.
    /// </summary>
    public PouringOrderRecordTests() => Seed(_project, _unitProject, _partProject, _user);

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // xUnit builds a new instance for each test, and each instance gets its own temp file, so
        // tests share no rows.
        builder.UseSetting("ConnectionStrings:Default", $"Data Source={Path.GetTempFileName()}");
        builder.UseSetting("Settings:Ics.PouringOrder.QualityPhoneNumbers", "136");
        builder.UseSetting("Settings:Ics.PouringOrder.SecurityUserPhoneNumbers", "+86137");
        builder.UseSetting("Settings:Ics.PouringOrder.BlendPhoneNumbers", "138,+86139");
        // Registers this instance as the SMS sender, so sent messages are recorded in _sent.
        builder.ConfigureTestServices(services => services.AddSingleton<ISmsSender>(this));
    }

    Task ISmsSender.SendAsync(SmsMessage message)
    {
        _sent.Add(message);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Each access opens a new scope and DbContext, so reads see what the requests committed rather
    /// than a tracked copy.
    /// </summary>
    private DbContext Db => Services.CreateScope().ServiceProvider.GetRequiredService<DbContext>();

    private void Seed(params object[] entities)
    {
        var db = Db;
        db.AddRange(entities);
        db.SaveChanges();
    }

    private UpdatePouringOrderRecordDto Input(string code = null, Guid? componentId = null) =>
        new() { Code = code, PouringTime = new DateTime(2026, 12, 1), ProdMete = 12.5m, ProjectId = _project.Id,
            UnitProjectId = _unitProject.Id, PartProjectId = _partProject.Id, ComponentId = componentId };

    private async Task<string> Send(HttpMethod method, string path, object body = null, HttpStatusCode status = HttpStatusCode.OK)
    {
        var request = new HttpRequestMessage(method, "/api/app/pouring-order-record" + path) { Content = JsonContent.Create(body) };
        // A test that expects 401 sends no user header, which leaves the current user's Id null.
        if (status != HttpStatusCode.Unauthorized)
            request.Headers.Add("X-User-Id", _user.Id.ToString());
        var response = await CreateClient().SendAsync(request);
        Assert.Equal(status, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    private async Task<T> Call<T>(HttpMethod method, string path, object body = null) =>
        JsonSerializer.Deserialize<T>(await Send(method, path, body), JsonSerializerOptions.Web);

    private Task<PouringOrderRecordDto> Create(string code = null, Guid? componentId = null) =>
        Call<PouringOrderRecordDto>(HttpMethod.Post, "", Input(code, componentId));

    private Task<string> QualityCheck(Guid id, HttpStatusCode status = HttpStatusCode.OK) =>
        Send(HttpMethod.Put, $"/{id}/quality", new UpdatePouringOrderRecordQualityDto { QualityState = Checked }, status);

    private Task<string> LabCheck(Guid id, HttpStatusCode status = HttpStatusCode.OK) => Send(HttpMethod.Put, $"/{id}/security",
        new UpdatePouringOrderRecordSecurityDto { SecurityState = Checked, SecurityTime = DateTime.Today, Recipe = "C40" }, status);

    [Fact]
    public async Task Create_numbers_empty_codes_of_the_day_and_keeps_a_given_code()
    {
        await Create();
        // An unknown project id makes this create fail with 404.
        await Send(HttpMethod.Post, "", new { projectId = Guid.NewGuid() }, HttpStatusCode.NotFound);
        var created = await Create();
        // The failed create was rolled back, so this is the day's second code, -002. The date part
        // is today's date, not the 2026-12-01 pouring time.
        Assert.Equal(($"JZL{DateTime.Today:yyyyMMdd}-002", "Bridge", "Pier"), (created.Code, created.ProjectName, created.UnitProjectName));
        Assert.Equal("JZL-A", (await Create("JZL-A")).Code);
    }

    [Fact]
    public async Task List_filters_by_query_type_newest_pouring_time_first()
    {
        var quality = new PouringOrderRecord { PouringTime = DateTime.Today.AddHours(2), SecurityState = Checked, QualityState = Checked };
        var unused = new PouringOrderRecord { PouringTime = DateTime.Today.AddHours(3), SecurityState = Checked, QualityState = Checked, State = Checked };
        var used = new PouringOrderRecord { PouringTime = DateTime.Today.AddHours(4), SecurityState = Checked, QualityState = Checked, State = Checked, BlendState = Enums.PouringOrderRecordBlendState.Used };
        // Newest first, the seeds order as used (+4h), unused (+3h), quality (+2h), then the blank
        // record at DateTime.MinValue.
        Seed(new PouringOrderRecord(), quality, unused, used);
        async Task<Guid[]> List(string query) =>
            (await Call<PagedResultDto<PouringOrderRecordDto>>(HttpMethod.Get, "?" + query)).Items.Select(x => x.Id).ToArray();
        // Of the seeds, Q returns the two whose State is Checked. S returns the three whose
        // SecurityState is Checked. BI returns only the Checked record still UnUsed.
        Assert.Equal([used.Id, unused.Id], await List("QueryType=Q"));
        Assert.Equal([used.Id, unused.Id, quality.Id], await List("QueryType=S"));
        Assert.Equal([unused.Id], await List("QueryType=BI"));
        // With no filter, all four come back in time order, so skipping 1 and taking 2 gives
        // unused and then quality.
        Assert.Equal([unused.Id, quality.Id], await List("SkipCount=1&MaxResultCount=2"));
    }

    [Fact]
    public async Task Update_changes_the_record()
    {
        var id = (await Create()).Id;
        Assert.Equal("JZL-B", (await Call<PouringOrderRecordDto>(HttpMethod.Put, $"/{id}", Input("JZL-B"))).Code);
    }

    [Fact]
    public async Task Delete_hides_the_record_from_get_and_list()
    {
        var id = (await Create()).Id;
        await Send(HttpMethod.Delete, $"/{id}");
        await Send(HttpMethod.Get, $"/{id}", status: HttpStatusCode.NotFound);
        // The query filter also hides the soft-deleted record from the list.
        Assert.Empty((await Call<PagedResultDto<PouringOrderRecordDto>>(HttpMethod.Get, "")).Items);
    }

    [Fact]
    public async Task Crud_operations_refuse_a_caller_without_user_id()
    {
        // A random id still gets 401, not 404, so the user check runs before the record lookup.
        var id = Guid.NewGuid();
        await Send(HttpMethod.Post, "", Input(), HttpStatusCode.Unauthorized);
        await LabCheck(id, HttpStatusCode.Unauthorized);
        await QualityCheck(id, HttpStatusCode.Unauthorized);
    }

    [Fact]
    public async Task Checks_in_order_record_their_callers_keep_the_component_in_step_and_send_each_notice()
    {
        var component = new CpmComponent { CpmComponentState = TestRoomChecked, CompleteTime = DateTime.Today };
        Seed(component);
        void AssertStep(bool pouring, Cpm.Enums.CpmComponentState state, string notice)
        {
            var found = Db.Find<CpmComponent>(component.Id);
            Assert.Equal((pouring, state, null), (found.PouringOrderState, found.CpmComponentState, found.CompleteTime));
            // Each notice is flattened as template:parameters:numbers. _sent is then cleared, so
            // the next step sees only its own messages.
            Assert.Equal(notice, string.Join(" ", _sent.Select(m => $"{m.TemplateId}:{string.Join(",", m.TemplateParamSet)}:{string.Join(",", m.PhoneNumbers)}")));
            _sent.Clear();
        }

        var id = (await Create("JZL-1", component.Id)).Id;
        // Creating the record with the component marks the component poured and sets it to
        // TestRoomCheckedUnSecurity. The blend numbers get the code, date and quantity, with +86
        // added only where it is missing.
        AssertStep(true, TestRoomCheckedUnSecurity, "1743143:JZL-1,2026-12-01,12.5:+86138,+86139");
        // A quality check before the lab check is refused with 403, the status the host gives
        // UserFriendlyException.
        Assert.Contains("before the lab check", await QualityCheck(id, HttpStatusCode.Forbidden));
        await LabCheck(id);
        // The lab check, sent to the security endpoint, returns the component to TestRoomChecked
        // and notifies the security number.
        AssertStep(true, TestRoomChecked, "1742234:浇筑令试验室检测,JZL-1:+86137");
        var input = Input("JZL-1", component.Id);
        input.State = Checked;
        Assert.Contains("before its quality check", await Send(HttpMethod.Put, $"/{id}", input, HttpStatusCode.Forbidden));
        await QualityCheck(id);
        // The quality check leaves the component as it is and notifies the quality number, where
        // 136 goes out as +86136.
        AssertStep(true, TestRoomChecked, "1742234:浇筑令质检检测,JZL-1:+86136");
        var dto = await Call<PouringOrderRecordDto>(HttpMethod.Get, $"/{id}");
        // Both checks record the caller named in X-User-Id.
        Assert.Equal((Checked, DateTime.Today, "C40", "Li"), (dto.SecurityState, dto.SecurityTime, dto.Recipe, dto.SecurityUserName));
        Assert.Equal((Checked, "Li", "Beam"), (dto.QualityState, dto.QualityUserName, dto.PartProjectName));
        foreach (var (state, message) in new[] { (SecurityCheckedYRK, "is in stock"), (SecurityCheckedYCK, "is out of stock") })
        {
            // The table is named CpmComponent because EF Core uses the class name when no DbSet
            // property exists. PouringOrderState is reset to false in each round.
            Db.Database.ExecuteSql($"UPDATE CpmComponent SET CpmComponentState = {state}, PouringOrderState = 0");
            // When the component is already in or out of stock, a repeated lab check fails, leaves
            // the component unchanged and sends nothing.
            Assert.Contains(message, await LabCheck(id, HttpStatusCode.Forbidden));
            AssertStep(false, state, "");
        }
        Db.Database.ExecuteSql($"UPDATE CpmComponent SET CpmComponentState = {TestRoomChecked}");
        // The settings stub reads configuration on every call, so emptying the quality numbers
        // takes effect on the next request.
        Services.GetRequiredService<IConfiguration>()["Settings:Ics.PouringOrder.QualityPhoneNumbers"] = "";
        await Send(HttpMethod.Delete, $"/{id}");
        AssertStep(false, TestRoomChecked, "");
    }
}
