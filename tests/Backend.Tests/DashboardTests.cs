/*
 * Drives the dashboard endpoints over HTTP and reads the results back through
 * GetControlComponentsFilters and GetUserDashboards. The shared helpers make the Sales stream, the
 * components and the dashboards. Each test uses its own dashboard names, because all tests in the
 * class share the fixture's database and GetUserDashboards lists every dashboard made so far.
 */
using System.Net;
using Dashboard.Backend.Domain;
using Newtonsoft.Json.Linq;

namespace Backend.Tests;

public class DashboardTests(BackendFactory factory) : IClassFixture<BackendFactory>
{
    readonly HttpClient _client = factory.CreateClient();

    /// <summary>
    /// The component list of a dashboard, read through the control endpoint with the dashboard id
    /// passed as Id.
    /// </summary>
    async Task<JToken> Components(Guid board) =>
        (await _client.Call($"Control/GetControlComponentsFilters?Id={board}"))["controlComponents"]["componentList"];

    /// <summary>
    /// Makes a new Sales component, adds it to the dashboard on the common control and asserts
    /// isSuccess. SwitchConfiguration defaults to empty text.
    /// </summary>
    async Task Add(Guid board, string component, string switchConfiguration = "") =>
        Assert.True((bool)(await _client.Call("Dashboard/AddDashboardComponent", new
        {
            DashboardId = board, ComponentId = await _client.SalesComponent(component), ControlId = StaticData.DashboardCommonControlId, SwitchConfiguration = switchConfiguration
        }))["isSuccess"]);

    [Fact]
    public async Task CreateDashBoardWithComponent_makes_a_dashboard_that_GetUserDashboards_lists_holding_a_copy_of_the_component()
    {
        var component = await _client.SalesComponent("Created");
        var copy = Assert.Single(await Components(await _client.Dashboard("Made", component)));
        Assert.Equal("Created", (string)copy["name"]);
        // The dashboard holds a copy: it has the same name but an id different from the component
        // it was made from.
        Assert.NotEqual(component, (Guid)copy["id"]);
    }

    [Fact]
    public async Task AddDashboardComponent_puts_another_component_on_a_dashboard()
    {
        var board = await _client.Dashboard("Grown", await _client.SalesComponent("First"));
        await Add(board, "Second", "[\"Amount\"]");
        var components = await Components(board);
        Assert.Equal(["First", "Second"], components.Select(c => (string)c["name"]).Order());
        // The switch configuration is sent as the JSON text of an array and comes back as the
        // switchComponents list, with Amount first.
        Assert.Equal("Amount", (string)components.Single(c => (string)c["name"] == "Second")["switchComponents"][0]);
    }

    [Fact]
    public async Task UpdateDashboard_renames_it_sizes_its_components_and_drops_those_with_order_minus_one()
    {
        var board = await _client.Dashboard("Before", await _client.SalesComponent("Kept"));
        await Add(board, "Dropped");
        var components = await Components(board);
        // Looks up a component id by name in the list read before the update.
        Guid Id(string name) => (Guid)components.Single(c => (string)c["name"] == name)["id"];
        // Order -1 drops the Dropped component. Kept is given Order 2, margin 1 and width 4.
        await _client.Call("Dashboard/UpdateDashboard", new
        {
            Id = board, NameEn = "After", NameAr = "After ar",
            ComponentConfiguration = new object[] { new { Id = Id("Kept"), Order = 2, MarginBefore = 1, Width = 4 }, new { Id = Id("Dropped"), Order = -1 } }
        });
        Assert.Contains(await _client.Call("Dashboard/GetUserDashboards"), d => (Guid)d["id"] == board && (string)d["nameEn"] == "After");
        // Margin 1 and width 4 are rendered as margin-before-1 and col-lg-4, followed by a fixed
        // col-md-12, and only Kept remains.
        Assert.Equal("margin-before-1 col-lg-4 col-md-12", (string)Assert.Single(await Components(board))["componentWidth"]);
    }

    [Fact]
    public async Task UpdateDashboard_without_a_configuration_or_with_some_components_left_out_renames_it_and_keeps_the_others_as_they_were()
    {
        var board = await _client.Dashboard("Partial", await _client.SalesComponent("Listed"));
        await Add(board, "Unlisted");
        var listed = (Guid)(await Components(board)).Single(c => (string)c["name"] == "Listed")["id"];
        // With no ComponentConfiguration at all, only the names change.
        await _client.Call("Dashboard/UpdateDashboard", new { Id = board, NameEn = "Renamed", NameAr = "Renamed ar" });
        Assert.Contains(await _client.Call("Dashboard/GetUserDashboards"), d => (Guid)d["id"] == board && (string)d["nameEn"] == "Renamed");
        await _client.Call("Dashboard/UpdateDashboard", new
        {
            Id = board, NameEn = "Resized", NameAr = "Resized ar", ComponentConfiguration = new[] { new { Id = listed, Order = 1, Width = 4 } }
        });
        // Listed takes width 4. Unlisted was left out of the configuration and still reads
        // col-lg-6, the width it had before the update.
        Assert.Equal(["Listed col-lg-4 col-md-12", "Unlisted col-lg-6 col-md-12"], (await Components(board)).Select(c => $"{c["name"]} {c["componentWidth"]}").Order());
        Assert.Contains(await _client.Call("Dashboard/GetUserDashboards"), d => (Guid)d["id"] == board && (string)d["nameEn"] == "Resized");
    }

    [Theory]
    [InlineData("Orphan", false, HttpStatusCode.NoContent)]          // an unknown control: the handler answers nothing
    [InlineData("Ghost", true, HttpStatusCode.NoContent, false)]     // an unknown component on a known control: likewise
    [InlineData("TAKEN", true, HttpStatusCode.InternalServerError)]  // the English name of another dashboard, in any case
    public async Task CreateDashBoardWithComponent_makes_nothing_for_an_unknown_control_or_component_or_a_taken_name(string name, bool knownControl, HttpStatusCode status, bool knownComponent = true)
    {
        var component = await _client.SalesComponent(name);
        // Taken is made only once across the three cases; it holds whichever component the first
        // case to get here made.
        if (!(await _client.Call("Dashboard/GetUserDashboards")).Any(d => (string)d["nameEn"] == "Taken")) await _client.Dashboard("Taken", component);
        // Dashboard count before the call; comparing it afterwards shows that nothing was made.
        var count = (await _client.Call("Dashboard/GetUserDashboards")).Count();
        await _client.Call("Dashboard/CreateDashBoardWithComponent", new
        {
            DashboardNameEn = name, DashboardNameAr = name + " ar", ComponentId = knownComponent ? component : Guid.NewGuid(),
            ControlId = knownControl ? StaticData.DashboardCommonControlId : Guid.NewGuid(), SwitchConfiguration = ""
        }, status);
        Assert.Equal(count, (await _client.Call("Dashboard/GetUserDashboards")).Count());
    }
}
