using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Backend.Tests;

/// <summary>The real program on fresh SQLite stores in a folder of its own.</summary>
public class BackendFactory : WebApplicationFactory<Program>
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("backend-tests-").FullName;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("DatabaseProvider", "Sqlite");
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={Folder}/dashboard.db");
        builder.UseSetting("ConnectionStrings:CmsConnection", $"Data Source={Folder}/cms.db");
    }
}
