/*
 * Maps the dashboard domain model to the database through Entity Framework Core and stamps audit
 * fields on save. OnModelCreating runs in this order: enum conversions, then foreign keys with
 * no-action deletes, then inheritance strategies, JSON-column configurations and auto-included
 * navigations, then mapping classes found by reflection, then IEntityTypeConfiguration classes
 * from this assembly, and finally the default schema from settings. Both SaveChanges overrides
 * call ApplyAuditInformation before the base save. That method reads the current HTTP user through
 * the injected accessor.
 */
using Dashboard.Backend.Domain;
using Dashboard.Backend.Domain.Enums;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Widgets;
using Microsoft.EntityFrameworkCore;
using Dashboard.Backend.Domain.Interfaces;
using Microsoft.AspNetCore.Http;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.Extensions.Options;
using System.Linq;
using System.Security.Claims;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Dashboard.Backend.Infrastructure;

public partial class EfDashboardDbContext : DbContext
{
    /// <summary>
    /// Read only at the end of OnModelCreating, to supply the default schema name.
    /// </summary>
    private readonly IOptions<DashboardSettings> _appSettings;
    /// <summary>
    /// Gives the audit helpers the request's user. Outside a request HttpContext is null, and the
    /// helpers then return empty values instead of failing.
    /// </summary>
    private readonly IHttpContextAccessor _httpContextAccessor;

    public DbSet<DataSource> DataSources { get; set; }
    public DbSet<Component> Components { get; set; }
    public DbSet<Filter> Filters { get; set; }
    public DbSet<FilterQuery> FilterQueries { get; set; }

    public DbSet<Control> Controls { get; set; }
    public DbSet<SavedFilter> SavedFilters { get; set; }

    public DbSet<DynamicStream> DynamicStreams { get; set; }
    public DbSet<ColumnField> ColumnFields { get; set; }

    public DbSet<AnalysisComponent> AnalysisComponents { get; set; }

    public DbSet<TextFilter> TextFilters { get; set; }
    public DbSet<DateFilter> DateFilters { get; set; }
    public DbSet<MultiSelectFilter> MultiSelectFilters { get; set; }

    public DbSet<DrillDownFilter> DrillDownFilters { get; set; }
    public DbSet<DrillDownControlFilter> DrillDownControlFilters { get; set; }
    public DbSet<DrilldownColumnField> DrilldownColumnField { get; set; }

    public DbSet<ComponentFilter> ComponentFilters { get; set; }
    public DbSet<ControlFilter> ControlFilters { get; set; }

    public DbSet<WidgetFigure> WidgetFigures { get; set; }
    public DbSet<WidgetComponent> WidgetComponents { get; set; }

    public DbSet<DashBoardEntity> Dashboards { get; set; }
    public DbSet<DashboardComponent> DashboardComponents { get; set; }

    public DbSet<DashboardComponentFilter> DashboardComponentFilters { get; set; }
    public DbSet<GeneralComponent> GeneralComponents { get; set; }

    public EfDashboardDbContext(
        DbContextOptions<EfDashboardDbContext> options,
        IOptions<DashboardSettings> appSettings,
        IHttpContextAccessor httpContextAccessor)
        : base(options)
    {
        _appSettings = appSettings;
        _httpContextAccessor = httpContextAccessor;
        
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        #region Translated Enums

        modelBuilder.Entity<Filter>()
        .Property(e => e.FilterType)
            .HasConversion(
                v => v.ToDocumentEnum(),
                v => v.FromDocumentEnum()
            );

        modelBuilder.Entity<TextFilter>()
            .Property(e => e.ColumnType)
            .HasConversion(
                v => v.ToDocumentEnum(),
                v => v.FromDocumentEnum()
            );

        modelBuilder.Entity<MultiSelectFilter>()
            .Property(e => e.IdTargetColumnType)
            .HasConversion(
                v => v.ToDocumentEnum(),
                v => v.FromDocumentEnum()
            );

        modelBuilder.Entity<MultiSelectFilter>()
            .Property(e => e.ValueTargetColumnType)
            .HasConversion(
                v => v.ToDocumentEnum(),
                v => v.FromDocumentEnum()
            );

        modelBuilder.Entity<FilterQuery>()
            .Property(e => e.DataSourceEnum)
            .HasConversion(
                v => v.ToDocumentEnum(),
                v => v.FromDocumentEnum()
            );

        modelBuilder.Entity<DataSource>()
            .Property(e => e.DataSourceEnum)
            .HasConversion(

                v => v.ToDocumentEnum(),
                v => v.FromDocumentEnum()
             
            );

        #endregion

        #region OnPrincipalKey Fks


        // DynamicStream
        modelBuilder.Entity<DynamicStream>()
            .HasOne(ds => ds.DataSource)
            .WithMany()
            .HasForeignKey(ds => ds.DataSourceId)
            .OnDelete(DeleteBehavior.NoAction);



        // Filter
        modelBuilder.Entity<Filter>()
            .HasOne(f => f.DynamicStream)
            .WithMany(ds => ds.Filters)
            .HasForeignKey(f => f.DynamicStreamId)
            .OnDelete(DeleteBehavior.NoAction);


        // Filter Query
        modelBuilder.Entity<FilterQuery>()
            .HasOne(fq => fq.DataSource)
            .WithMany()
            .HasForeignKey("DataSourceId");

        // Component
         modelBuilder.Entity<Component>()
            .HasOne(c => c.DataSource)
            .WithMany()
            .HasForeignKey(c => c.DataSourceId)
            .OnDelete(DeleteBehavior.NoAction);
        #endregion

        #region OnDelete Fks

        // AutoInclude makes every query over DynamicStream load its DataSource without an explicit
        // Include. FilterQuery gets the same treatment just below.
        modelBuilder.Entity<DynamicStream>()
         .Navigation(s => s.DataSource)
         .AutoInclude();

        modelBuilder.Entity<FilterQuery>()
            .Navigation(s => s.DataSource)
            .AutoInclude();

        // No OnDelete is set for this key, unlike the NoAction keys above, so its delete behavior
        // comes from EF's conventions.
        modelBuilder.Entity<ControlFilter>()
           .HasOne(df => df.FilterQuery)
           .WithMany()
           .HasForeignKey(df => df.FilterQueryId);

        #endregion

        #region Property Configurations

        // WidgetFigure
        modelBuilder.Entity<WidgetFigure>()
            .HasOne(wf => wf.Column)
            .WithMany();

        // Pins the table to the "dashboard" schema, so HasDefaultSchema at the end of
        // OnModelCreating does not move it.
        modelBuilder.Entity<WidgetFigure>()
            .ToTable("WidgetFigures", "dashboard");

        // Filter - Single inheritance hierarchy mapped to multiple tables (TPT)
        modelBuilder.Entity<Filter>().UseTptMappingStrategy();

        // Loading any Filter also loads all its ControlFilters, and those auto-include their own
        // navigations in turn. Large reads can opt out with IgnoreAutoIncludes.
        modelBuilder.Entity<Filter>()
            .Navigation(f => f.ControlFilters)
            .AutoInclude();

        // SavedFilter
        modelBuilder.Entity<SavedFilter>();

        // Component - Single inheritance hierarchy mapped to multiple tables (TPT)
        modelBuilder.Entity<Component>().UseTptMappingStrategy();

        // Loading a Component also loads its DirectComponentFilters. Through ComponentFilter's
        // auto-includes below, that pulls each link's Component, Filter and FilterQuery, and each
        // Filter then brings its ControlFilters, so one component read can load a wide graph.
        modelBuilder.Entity<Component>()
            .Navigation(c => c.DirectComponentFilters)
            .AutoInclude();

        // ComponentFilter - Many-to-many
        modelBuilder.Entity<ComponentFilter>()
            .Navigation(cf => cf.Component)
            .AutoInclude();

        modelBuilder.Entity<ComponentFilter>()
            .Navigation(cf => cf.Filter)
            .AutoInclude();

        modelBuilder.Entity<ComponentFilter>()
            .Navigation(cf => cf.FilterQuery)
            .AutoInclude();

        // Control - Single inheritance hierarchy mapped to a single table (TPH)
        modelBuilder.Entity<Control>().UseTphMappingStrategy();

        // Configuration becomes a JSON column on the Controls table, and its nested Options
        // collection is written inside that same JSON document. The navigation is marked required,
        // so every Control must carry a configuration.
        modelBuilder.Entity<Control>()
            .OwnsOne(c => c.Configuration, owned =>
            {
                owned.ToJson();
                owned.ToTable("Controls", "dashboard");

                // Nested collection inside ControlSwitchConfigurationData
                owned.OwnsMany(cs => cs.Options, opts =>
                {
                    opts.ToTable("Controls", "dashboard");
                });
            })
            .Navigation(c => c.Configuration)
            .IsRequired();

        // ControlFilter - Many-to-many with cascading delete
        modelBuilder.Entity<ControlFilter>()
            .Navigation(cf => cf.Control)
            .AutoInclude();

        modelBuilder.Entity<ControlFilter>()
            .Navigation(cf => cf.Filter)
            .AutoInclude();

        // DataSource
        modelBuilder.Entity<DataSource>();

        // Dashboard - Single inheritance hierarchy mapped to a single table (TPH)
        modelBuilder.Entity<DashBoardEntity>().UseTphMappingStrategy();

        // Dashboards use the same layout as Controls: a required JSON configuration column with
        // its Options nested inside it.
        modelBuilder.Entity<DashBoardEntity>()
            .OwnsOne(d => d.Configuration, owned =>
            {
                owned.ToJson();
                owned.ToTable("Dashboards", "dashboard");

                owned.OwnsMany(cs => cs.Options, opts =>
                {
                    opts.ToTable("Dashboards", "dashboard");
                });
            })
            .Navigation(d => d.Configuration)
            .IsRequired();

        // DashboardComponentFilter - Many-to-many with cascading delete
        modelBuilder.Entity<DashboardComponentFilter>()
            .Navigation(dcf => dcf.Filter)
            .AutoInclude();

        modelBuilder.Entity<DashboardComponentFilter>()
            .Navigation(dcf => dcf.FilterQuery)
            .AutoInclude();
        #endregion

        #region Enums Array
        // Load all enum types
        var assembly = typeof(IStatusNameEntityBase).Assembly;

        // Selects classes and interfaces in the domain assembly whose first interface returned by
        // GetInterfaces has the same simple name as IStatusNameEntityBase. Only that first
        // interface is checked, and only by name, not by type identity.
        var enumTypes = assembly.GetTypes()
                                .Where(type => (type.IsClass || type.IsInterface) &&
                                               type.GetInterfaces().Any() && type.GetInterfaces().First().Name == typeof(IStatusNameEntityBase).Name);


        foreach (var typeToMap in enumTypes)
        {
            // Each picked type needs a public parameterless constructor and must implement
            // IStatusEntityTypeBase, or model building throws here.
            var map = (IStatusEntityTypeBase)Activator.CreateInstance(typeToMap)!;
            // Each mapper configures its entities on the same modelBuilder. Because this runs
            // after the configuration above, a mapper can change settings made earlier in this
            // method.
            map.Map(modelBuilder);

        }
       
        #endregion

        // Runs after all the explicit configuration above, so IEntityTypeConfiguration classes in
        // this assembly can override any of it.
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(EfDashboardDbContext).Assembly);
        // Applies to every entity without an explicit schema. Entities pinned to "dashboard" above
        // keep that schema.
        modelBuilder.HasDefaultSchema(_appSettings.Value.DefaultSchema);
    }

    /// <summary>
    /// Stamping before the base call puts the audit values into the same save. The async overload
    /// below follows the same order.
    /// </summary>
    public override int SaveChanges()
    {
        ApplyAuditInformation();
        return base.SaveChanges();
    }

    public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = new CancellationToken())
    {
        ApplyAuditInformation();
        return base.SaveChangesAsync(cancellationToken);
    }
    
        /// <summary>
        /// Touches only tracked entities that implement ICreationMetaData and are in the Added or
        /// Modified state. Deleted and unchanged entries are skipped.
        /// </summary>
        private void ApplyAuditInformation()
    {
               var entries = ChangeTracker.Entries<ICreationMetaData>()
            .Where(e => e.State == EntityState.Added || e.State == EntityState.Modified);
     
        foreach (var entry in entries)
        {
            if (entry.State == EntityState.Added)
            {
                // DateTime.Now gives server local time, not UTC. CreatedAt is overwritten even if
                // the caller set it.
                entry.Entity.CreatedAt = DateTime.Now;
                // CreatedBy and CreatedName keep any value the caller set and are filled from the
                // current user only when null. The Updated fields below are always overwritten.
                entry.Entity.CreatedBy = entry.Entity.CreatedBy ?? GetCurrentUserId();
                entry.Entity.CreatedName = entry.Entity.CreatedName ?? GetCurrentUsername();
            }
            else if (entry.State == EntityState.Modified)
            {
                entry.Entity.UpdatedAt = DateTime.Now;
                entry.Entity.UpdatedBy = GetCurrentUserId();
                entry.Entity.UpdatedName = GetCurrentUsername();
            }
        }
    }
 /// <summary>
 /// Returns Guid.Empty when there is no HTTP context, no user name, or a name that is not a
 /// GUID. That value is non-null, so it gets stored.
 /// </summary>
 private Guid GetCurrentUserId()
    {
        // HttpContext is null when no request is running, for example in background work, and the
        // method then returns Guid.Empty.
        var user = _httpContextAccessor.HttpContext?.User;
        
        if (user is null)
            return Guid.Empty;
        
        // The id comes from Identity.Name, not from a separate claim. A name that is an ordinary
        // login string fails TryParse, and the method returns Guid.Empty.
        var userIdString = user.Identity?.Name;
        
if (Guid.TryParse(userIdString, out var currentUserId))
        {
            return currentUserId;
        }
        
        return Guid.Empty;
    }
    
    private string GetCurrentUsername()
    {
        var user = _httpContextAccessor.HttpContext?.User;
        
        if (user is null)
            return string.Empty;
        
        // The display name comes from a claim of type "Username". If that claim is missing, an
        // empty string is returned, which is non-null and so gets stored on added entities.
        var username = user.FindFirst("Username")?.Value;
        
        return username ?? string.Empty;
    }
}
