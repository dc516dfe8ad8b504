using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;

// The program keeps its service provider and strategies in static fields (StaticData), so two
// programs must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests;

/// <summary>
/// The real program on fresh SQLite stores in a folder of its own, its "Sample" data source
/// pointing at the SQL Server stand-in, which serves a Sales table made here.
/// </summary>
public class BackendFactory : WebApplicationFactory<Program>
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("backend-tests-").FullName;
    public int SqlServerPort { get; }

    public BackendFactory()
    {
        var data = Path.Combine(Folder, "sample.db");
        using (var connection = new SqliteConnection($"Data Source={data}"))
        {
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = @"CREATE TABLE Sales (Region TEXT, Amount REAL, SaleDate DATETIME);
                INSERT INTO Sales VALUES ('North', 10, '2024-01-05'), ('North', 20, '2024-02-10'),
                    ('South', 5, '2024-01-20'), ('East', 7.5, '2024-03-15'), ('South', 15, '2025-01-02');";
            command.ExecuteNonQuery();
        }
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        SqlServerPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _ = Task.Run(() => SqlServerStub.Program.Main(["--port", SqlServerPort.ToString(), "--db", data]));
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("DatabaseProvider", "Sqlite");
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={Folder}/dashboard.db");
        builder.UseSetting("ConnectionStrings:CmsConnection", $"Data Source={Folder}/cms.db");
        builder.UseSetting("DataSources:0:ConnectionString",
            $"Server=127.0.0.1,{SqlServerPort};Database=sample;User Id=sa;Password=sample;Encrypt=false");
    }
}
