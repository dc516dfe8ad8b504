/*
 * Checks what the host seeds when it starts. A data source named Sample comes from the settings
 * and is read through the API. The common control row is read straight from the EF Core context.
 * The test also checks that GetUserDashboards answers successfully on a fresh host.
 */
using Dashboard.Backend.Domain;
using Dashboard.Backend.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Backend.Tests;

public class StartTests : IClassFixture<BackendFactory>
{
    private readonly BackendFactory _factory;

    public StartTests(BackendFactory factory) => _factory = factory;

    [Fact]
    public async Task Start_seeds_the_common_control_and_the_data_sources_from_the_settings()
    {
        var client = _factory.CreateClient();

        var sources = JArray.Parse(await client.GetStringAsync("/dashboardApi/Stream/GetDataSources"));
        Assert.Contains(sources, s => (string)s["nameEn"] == "Sample");

        // The context is scoped, so it is taken from a scope that is disposed at the end of the
        // test.
        using var scope = _factory.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<EfDashboardDbContext>();
        Assert.True(await context.Controls.AnyAsync(c => c.Id == StaticData.DashboardCommonControlId));

        var dashboards = await client.GetAsync("/dashboardApi/Dashboard/GetUserDashboards");
        Assert.True(dashboards.IsSuccessStatusCode);
    }
}
