/*
 * Registers controllers with Newtonsoft JSON and the dashboard services, and builds the app. It
 * prepares the store and data sources, then runs authentication, authorization and controller
 * routing.
 */
using Dashboard.Backend;
using Dashboard.Backend.BLL;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Infrastructure;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

var builder = WebApplication.CreateBuilder(args);

// Ignore skips a reference back to an object already being written, so entity graphs with
// back-links serialize instead of throwing.
builder.Services.AddControllers().AddNewtonsoftJson(o => o.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore);
builder.Services.AddDashboardConsumers(builder.Configuration);
builder.Services.AddDashboardPipelineBehavior();
builder.Services.AddValidatorsFromAssembly(typeof(Program).Assembly, includeInternalTypes: true);
builder.Services.AddContentManagement(builder.Configuration);

var app = builder.Build();

// The migrations cannot build the schema, so on SQLite the store is created from the model.
if (app.Configuration["DatabaseProvider"] == "Sqlite")
{
    using var scope = app.Services.CreateScope();
    scope.ServiceProvider.GetRequiredService<EfDashboardDbContext>().Database.EnsureCreated();
}
app.Services.Initialize(app.Configuration.GetSection("DataSources").Get<List<DataSource>>());
app.Services.InitializeContentManagement();

// Authentication runs first so that authorization can see the user.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

public partial class Program { }
