using Dashboard.Backend.Api.Pipeline;
using Dashboard.Backend.Domain;
using Dashboard.Backend.Domain.Factories.ChartBuilderFactories;
using Dashboard.Backend.Domain.Factories.DataResolverFactories;
using Dashboard.Backend.Domain.Factories.FilterTypeQueryFactories;
using Dashboard.Backend.Domain.Factories.FilterTypeValueFactories;
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Resolvers;
using Dashboard.Backend.Domain.Resolvers.DataResolvers;
using Dashboard.Backend.Domain.Strategies;
using Dashboard.Backend.Infrastructure;
using Dashboard.Backend.Infrastructure.QueryRunnerFactories;
using Dashboard.Backend.Infrastructure.Repositories;
using Dashboard.Backend.Service;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Oracle.ManagedDataAccess.Client;
namespace Dashboard.Backend
{
    /// <summary>
    /// Extension methods for registering Dashboard-related services and configurations.
    /// Provides a centralized way to configure database context, query runners,
    /// filters, chart builders, and other dashboard services.
    /// </summary>
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Registers all Dashboard microservices including database context, query runners,
        /// filters, and dependency injection components.
        /// </summary>
        /// <param name="service">Service collection to configure.</param>
        /// <param name="builder">Configuration manager for accessing settings.</param>
        /// <param name="connectionStringConfigurationPath">
        /// Configuration path for the database connection string.
        /// Defaults to "ConnectionStrings:DefaultConnection".
        /// </param>
        /// <returns>Configured service collection.</returns>
        public static IServiceCollection AddDashboardConsumers(
            this IServiceCollection service,
            ConfigurationManager builder,
            string connectionStringConfigurationPath = "ConnectionStrings:DefaultConnection")
        {
            // The DashboardSettings section must exist, because DefaultSchema is read from it when
            // the context options are built. The value is captured once here, so later
            // configuration changes do not move the migrations history table.
            var dashboardSettings = builder.GetSection("DashboardSettings")
                .Get<DashboardSettings>();

            // The "name=" prefix makes EF Core look up the connection string in configuration
            // under that key when the context is built. The context is transient and its options
            // are scoped.
            service.AddDbContext<EfDashboardDbContext>(options =>
            {
                // Configure SQL Server connection, or SQLite when "DatabaseProvider" is "Sqlite"
                if (builder["DatabaseProvider"] == "Sqlite")
                    options.UseSqlite("name=" + connectionStringConfigurationPath);
                else
                    options.UseSqlServer("name=" + connectionStringConfigurationPath, x => x.MigrationsHistoryTable("__EFMigrationsHistory", dashboardSettings.DefaultSchema));
                // Debug.WriteLine is compiled only when DEBUG is defined, so release builds emit
                // none of this SQL logging.
                options.LogTo(s => System.Diagnostics.Debug.WriteLine(s), Microsoft.Extensions.Logging.LogLevel.Debug);

                // Enable detailed error reporting for debugging
                options.EnableDetailedErrors(true);

            }, ServiceLifetime.Transient , ServiceLifetime.Scoped);

            // Query Runner Factories (database providers)
            service.AddTransient<IDataResolver, ChartDataResolver>();
            // Both resolvers stay available through IEnumerable<IDataResolver> in registration
            // order. A single IDataResolver resolves to FilterDataResolver, the last one
            // registered.
            service.AddTransient<IDataResolver, FilterDataResolver>();
            // IEnumerable<IQueryRunnerFactory> yields Oracle first, then SQL Server. A single
            // resolve returns the SQL Server factory.
            service.AddTransient<IQueryRunnerFactory, OracleQueryRunnerFactory>();
            service.AddTransient<IQueryRunnerFactory, SqlServerQueryRunnerFactory>();
            service.AddTransient<IQueryRunnerStrategy, QueryRunnerStrategy>();

            // Filter Providers (query resolution)
            service.AddTransient<IFilterResolver, FilterResolver>();
            // Every factory registered here is returned by
            // IEnumerable<IFilterTypeQueryResolverFactory> in this order. Reordering changes that
            // sequence.
            service.AddTransient<IFilterTypeQueryResolverFactory, MultiFilterTypeQueryResolverFactory>();
            service.AddTransient<IFilterTypeQueryResolverFactory, OtherFilterTypeQueryResolverFactory>();
            service.AddTransient<IFilterTypeQueryResolverFactory, TextFilterTypeQueryResolverFactory>();
            service.AddTransient<IFilterTypeQueryResolverFactory, NewTextFilterTypeQueryResolverFactory>();
            service.AddTransient<IFilterTypeQueryResolverFactory, NewDateFilterTypeQueryResolverFactory>();
            service.AddTransient<IFilterTypeQueryResolverFactory, NewMultiFilterTypeQueryResolverFactory>();
            service.AddTransient<IFilterTypeQueryResolverFactory, MultiHavingFilterTypeQueryResolverFactory>();
            service.AddTransient<IFilterTypeQueryResolverStrategy, FilterTypeQueryResolverStrategy>();

            // Chart Builder Strategies (visualization builders)
            service.AddTransient<IChartBuilderFactory, StackedChartBuilderResolverFactory>();
            service.AddTransient<IChartBuilderFactory, PieChartBuilderResolverFactory>();
            service.AddTransient<IChartBuilderFactory, ColumnChartBuilderResolverFactory>();
            service.AddTransient<IChartBuilderFactory, ColumnWithLineChartBuilderResolverFactory>();
            service.AddTransient<IChartBuilderFactory, LineChartBuilderResolverFactory>();
            service.AddTransient<IChartBuilderFactory, DonutChartBuilderResolverFactory>();
            service.AddTransient<IChartBuilderFactory, SankeyDiagramBuilderResolverFactory>();
            service.AddTransient<IChartBuilderFactory, SplitPackedBubbleChartBuilderResolverFactory>();
            service.AddTransient<IChartBuilderFactory, HeatmapChartBuilderResolverFactory>();
            service.AddTransient<IChartBuilderStrategy, ChartBuilderStrategy>();

            // Filter Value Type Strategies (input value handlers)
            service.AddTransient<IFilterTypeValueResolverFactory, MultiFilterTypeValueResolverFactory>();
            service.AddTransient<IFilterTypeValueResolverFactory, NewMultiFilterTypeValueResolverFactory>();
            service.AddTransient<IFilterTypeValueResolverFactory, OtherFilterTypeValueResolverFactory>();
            service.AddTransient<IFilterTypeValueResolverFactory, SelectFilterTypeValueResolverFactory>();
            service.AddTransient<IFilterTypeValueResolverFactory, AdvancedFilterTypeValueResolverFactory>();
            service.AddTransient<IFilterTypeValueResolverFactory, MultiHavingFilterTypeValueResolverFactory>();
            service.AddTransient<IFilterTypeValueResolverStrategy, FilterTypeValueResolverStrategy>();

            // Data Resolver Strategies
            service.AddTransient<IDataResolverFactory, ChartDataResolverFactory>();
            service.AddTransient<IDataResolverFactory, FilterQueryResolverFactory>();
            service.AddTransient<IDataResolverStrategy, DataResolverStrategy>();

            // Repository Providers (data access)
            service.AddTransient<IControlRepository, ControlRepository>();
            service.AddTransient<IDynamicStreamRepository, DynamicStreamRepository>();
            service.AddTransient<IFilterRepository, FilterRepository>();
            
            // Cache Service
            service.AddMemoryCache();
            // AddMemoryCache registers IMemoryCache as a singleton. Each transient
            // MemoryCacheService therefore shares one cache store.
            service.AddTransient<ICacheService, MemoryCacheService>();

            // Configuration Options
            service.Configure<DashboardSettings>(builder.GetSection("DashboardSettings"));

            // Context Accessors
            service.AddHttpContextAccessor();

            // Generic repository registration
            service.AddTransient(typeof(IRepository<>), typeof(EfRepository<>));

            // Only handlers in the assembly containing IServicesClassIdentifier are registered. A
            // request whose handler lives elsewhere fails at Send.
            service.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(typeof(IServicesClassIdentifier).Assembly));

            return service;
        }

        /// <summary>
        /// Registers pipeline behaviors for cross-cutting concerns.
        /// Registers logging and validation behaviors for all MediatR requests.
        /// </summary>
        /// <param name="service">Service collection to configure.</param>
        /// <returns>Configured service collection.</returns>
        public static IServiceCollection AddDashboardPipelineBehavior(this IServiceCollection service)
        {
            // Behaviors run in registration order, with the first registered outermost. Logging
            // therefore wraps validation, and requests rejected by validation are still logged.
            service.AddTransient(typeof(IPipelineBehavior<,>), typeof(LoggingBehaviour<,>));
            service.AddTransient(typeof(IPipelineBehavior<,>), typeof(ValidationBehavior<,>));
            return service;
        }

        /// <summary>
        /// Initializes the Dashboard application services and default data.
        /// This method is called at application startup to ensure the dashboard
        /// is properly configured with default controls and settings.
        /// </summary>
        /// <param name="serviceProvider">Service provider instance.</param>
        public static void Initialize(this IServiceProvider serviceProvider, List<DataSource>? dataSources = null)
        {
            // Validate provided datasources (if any)
            if (dataSources?.Count > 0)
            {
                // All entries are checked before any scope or context is created, so one bad entry
                // throws and nothing is saved.
                for (int i = 0; i < dataSources.Count; i++)
                {
                    var ds = dataSources[i];
                    if (string.IsNullOrWhiteSpace(ds.Name))
                    {
                        // The index is reported instead of the name because the name is the value
                        // that failed.
                        throw new ArgumentException($"Data source at index {i} must have a valid Name.", nameof(dataSources));
                    }

                    // Ensure enum value is defined
                    if (!Enum.IsDefined(typeof(Domain.Models.Enums.DataSourceEnum), ds.DataSourceEnum))
                    {
                        // A value cast from an integer that matches no declared member is rejected
                        // here.
                        throw new ArgumentException($"Data source '{ds.Name}' has an invalid DataSourceEnum value.", nameof(dataSources));
                    }

                    // Basic connection string validation (do not open the connection)
                    if (string.IsNullOrWhiteSpace(ds.ConnectionString))
                    {
                        // This only rejects null or blank values. The string is neither parsed nor
                        // opened.
                        throw new ArgumentException($"Data source '{ds.Name}' must have a valid ConnectionString.", nameof(dataSources));
                    }
                }
            }

            // Create new dependency injection scope
            var serviceScope = serviceProvider.CreateScope();
            // The scope is not disposed. The provider and services stored in StaticData stay
            // usable after this method returns, and disposing the scope would dispose what they
            // hold.
            var provider = serviceScope.ServiceProvider;

            // Assign static providers to Dashboard domain
            StaticData.Provider = provider;
            // These are resolved once, so each instance is shared for the application's lifetime
            // despite the transient registration.
            StaticData.ChartBuilderStrategy = provider.GetRequiredService<IChartBuilderStrategy>();
            StaticData.QueryRunnerStrategy = provider.GetRequiredService<IQueryRunnerStrategy>();
            // IOptions gives a fixed value, so settings changed after startup are not seen through
            // StaticData.
            StaticData.DashboardSettings = provider.GetRequiredService<IOptions<DashboardSettings>>();

            // Initialize database context
            var context = provider.GetRequiredService<EfDashboardDbContext>();

            // Initialize common controls for switches and triggers
            var commonControl = context.Controls.FirstOrDefault(c =>
                c.Id == StaticData.DashboardCommonControlId);

            // The control is seeded only when missing, so repeated startups do not insert a
            // duplicate.
            if (commonControl == null)
            {
                // Add dummy control for Trigger usage
                var dummyCommon = new Dashboard.Backend.Domain.Models.Controls.Control
                {
                    Id = StaticData.DashboardCommonControlId,
                    Name = "Dummy",
                    Code = "Dummy",
                    IsActive = true,
                    ControlType = Domain.Models.Enums.ControlTypeEnum.Trigger,
                    FilterValues = new List<Domain.Models.Controls.StreamControlFilters>(),
                    TempConfiguration = "{}",
                    CreatedBy = Guid.Parse("3530C7B5-1CBC-4007-8F71-A35A32611173"),
                    Configuration = new Domain.Models.Controls.ControlSwitchConfigurationData()
                };

                // Add only tracks the entity. The control and the data sources are written
                // together by the single SaveChanges call below.
                context.Controls.Add(dummyCommon);
            }

            // Add datasources if any were provided
            foreach (var dataSource in dataSources ?? new List<Domain.Models.DataSource>())
            {
                // The match is by Name only, so an existing row keeps its stored connection string
                // and type. The query reads the database, not pending adds, so two list entries
                // sharing a name are both added.
                var existing = context.DataSources.FirstOrDefault(ds => ds.Name == dataSource.Name);
                if (existing == null)
                {
                    context.DataSources.Add(dataSource);
                }
            }

            // Save initial data to database
            context.SaveChanges();
        }
    }
}
