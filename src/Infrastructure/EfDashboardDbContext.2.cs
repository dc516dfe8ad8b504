#pragma warning disable CS8618

using Dashboard.Backend.Domain.Enums;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Backend.Domain.Models.Widgets;
using Dashboard.Backend.Infrastructure.EntityFramework.Configurations;
using Dashboard.Dto;
using Dashboard.Dto.Enums;
using Microsoft.EntityFrameworkCore;
using System.Reflection;

namespace Dashboard.Backend.Infrastructure;

public partial class EfDashboardDbContext : DbContext
{
    public EfDashboardDbContext(DbContextOptions<EfDashboardDbContext> options) : base(options)
    {
    }

    #region DbSets

    public DbSet<Component> Components { get; set; }
    public DbSet<ComponentFilter> ComponentFilters { get; set; }
    public DbSet<AnalysisComponent> AnalysisComponents { get; set; }
    public DbSet<WidgetComponent> WidgetComponents { get; set; }
    public DbSet<GeneralComponent> GeneralComponents { get; set; }
    public DbSet<WidgetFigure> WidgetFigures { get; set; }
    public DbSet<Control> Controls { get; set; }
    public DbSet<ControlFilter> ControlFilters { get; set; }
    public DbSet<Filter> Filters { get; set; }
    public DbSet<SavedFilter> SavedFilters { get; set; }
    public DbSet<FilterQuery> FilterQueries { get; set; }
    public DbSet<DynamicStream> DynamicStreams { get; set; }
    public DbSet<DrillDownFilter> DrillDownFilters { get; set; }
    public DbSet<DrilldownColumnField> DrilldownColumnField { get; set; }
    public DbSet<DrillDownControlFilter> DrillDownControlFilters { get; set; }
    public DbSet<DataSource> DataSources { get; set; }
    public DbSet<DashBoardEntity> Dashboards { get; set; }
    public DbSet<DashboardComponentFilter> DashboardComponentFilters { get; set; }
    public DbSet<DashboardComponent> DashboardComponents { get; set; }
    public DbSet<ColumnField> ColumnFields { get; set; }
    public DbSet<DateFilter> DateFilter { get; set; }
    public DbSet<TextFilter> TextFilter { get; set; }
    public DbSet<MultiSelectFilter> MultiSelectFilter { get; set; }

    #endregion
   
    /// <summary>
    /// Builds the model once per context type; EF Core caches the result, so nothing here can vary
    /// per request or per options instance.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        
        #region Translated Enums

        modelBuilder.Entity<Filter>()
        .Property(e => e.FilterType)
            .HasConversion(
                v => v.ToDocumentEnum(),
                v => v.FromDocumentEnum()
            );

        modelBuilder.Entity<DateFilter>()
            .Property(e => e.ColumnType)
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

        // Tables with no explicit schema go into "dashboard". The migrations also name this schema
        // on every operation, so the two must change together.
        modelBuilder.HasDefaultSchema("dashboard");

        #region Unique Indexes

        modelBuilder.Entity<Control>()
            .HasIndex(c => c.Code)
            .IsUnique();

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
            .HasForeignKey(fq => fq.DataSourceId);

        // Component
         modelBuilder.Entity<Component>()
            .HasOne(c => c.DataSource)
            .WithMany()
            .HasForeignKey(c => c.DataSourceId)
            .OnDelete(DeleteBehavior.NoAction);
        #endregion

        #region OnDelete Fks

        // Every query for a DynamicStream also loads its DataSource. Use IgnoreAutoIncludes where
        // that join is not wanted.
        modelBuilder.Entity<DynamicStream>()
         .Navigation(s => s.DataSource)
         .AutoInclude();

        modelBuilder.Entity<FilterQuery>()
            .Navigation(s => s.DataSource)
            .AutoInclude();

        modelBuilder.Entity<Filter>()
            .HasOne(f => f.DynamicStream)
            .WithMany()
            .HasForeignKey(f => f.DynamicStreamId)
            .OnDelete(DeleteBehavior.SetNull);

        modelBuilder.Entity<Component>()
            .HasOne(c => c.DataSource)
            .WithMany()
            .HasForeignKey(c => c.DataSourceId)
            .OnDelete(DeleteBehavior.NoAction);
       

        modelBuilder.Entity<DrillDownControlFilter>()
            .HasOne(dc => dc.Filter)
            .WithMany()
            .HasForeignKey(dc => dc.FilterId);


        modelBuilder.Entity<DrillDownControlFilter>()
            .HasOne(dc => dc.FilterQuery)
            .WithMany()
            .HasForeignKey(dc => dc.FilterQueryId);

        // DrillDownFilters point back to their DrillDownControlFilter through ControlId, and they
        // are deleted with it.
        modelBuilder.Entity<DrillDownControlFilter>()
            .HasMany(dc => dc.DrillDownFilters)
            .WithOne(f => f.DrillDownControlFilter)
            .HasForeignKey(f => f.ControlId)
            .OnDelete(DeleteBehavior.Cascade);

    
        modelBuilder.Entity<ControlFilter>()
           .HasOne(df => df.FilterQuery)
           .WithMany()
           .HasForeignKey(df => df.FilterQueryId);

        // ClientSetNull nulls DimensionId only on rows the context is tracking. The database key
        // has no action, so deleting a stream that untracked ColumnFields still reference fails.
        // The same holds for the measure and date-dimension links below.
        modelBuilder.Entity<ColumnField>()
            .HasOne(cf => cf.Dimension)
            .WithMany(ds => ds.Dimensions)
            .HasForeignKey(cf => cf.DimensionId)
            .OnDelete(DeleteBehavior.ClientSetNull);

        modelBuilder.Entity<ColumnField>()
            .HasOne(cf => cf.Measure)
            .WithMany(ds => ds.Measures)
            .HasForeignKey(cf => cf.MeasureId)
           .OnDelete(DeleteBehavior.ClientSetNull);

        modelBuilder.Entity<ColumnField>()
            .HasOne(cf => cf.DateDimension)
            .WithMany(ds => ds.DateDimensions)
            .HasForeignKey(cf => cf.DateDimensionId)
            .OnDelete(DeleteBehavior.ClientSetNull);



        #endregion

        #region Cascading Rules

        modelBuilder.Entity<Component>()
           .HasOne(c => c.Control)
           .WithMany(c => c.DirectComponents)
           .HasForeignKey(c => c.ControlId)
           .OnDelete(DeleteBehavior.Restrict);

        // Both ends of a DrilldownColumnField point into ColumnFields, and neither cascades. A
        // ColumnField that is a parent or child in any pair cannot be deleted until those pairs
        // are removed. Cascading both would give SQL Server two delete paths into one table, which
        // it rejects.
        modelBuilder.Entity<DrilldownColumnField>()
             .HasOne(dc => dc.Parent)
             .WithMany(dc => dc.ChildDrilldownColumns)
             .HasForeignKey(dc => dc.ParentId)
             .OnDelete(DeleteBehavior.NoAction);

        modelBuilder.Entity<DrilldownColumnField>()
            .HasOne(dc => dc.Child)
            .WithMany(dc => dc.ParentDrilldownColumns)
            .HasForeignKey(dc => dc.ChildId)
            .OnDelete(DeleteBehavior.NoAction);

        #endregion

        #region Property Configurations




        modelBuilder.Entity<DrillDownControlFilter>()
            .ToTable("DrillDownControlFilters")
            .HasKey(x => x.Id);

        // WidgetFigure
        modelBuilder.Entity<WidgetFigure>()
            .HasOne(wf => wf.Column)
            .WithMany();

        modelBuilder.Entity<WidgetFigure>()
            .HasOne(wf => wf.WidgetComponent)
            .WithMany(wc => wc.Figures)
            .OnDelete(DeleteBehavior.Restrict);

        modelBuilder.Entity<WidgetFigure>()
            .ToTable("WidgetFigures", "dashboard");

        // Filter - Single inheritance hierarchy mapped to multiple tables (TPT)
        modelBuilder.Entity<Filter>().UseTptMappingStrategy();

        // Loading any Filter also loads all its ComponentFilters and ControlFilters, and those
        // auto-include their own navigations in turn. Large reads can opt out with
        // IgnoreAutoIncludes.
        modelBuilder.Entity<Filter>()
            .Navigation(f => f.ComponentFilters)
            .AutoInclude();

        modelBuilder.Entity<Filter>()
            .Navigation(f => f.ControlFilters)
            .AutoInclude();

        // SavedFilter
        modelBuilder.Entity<SavedFilter>();

        // Component - Single inheritance hierarchy mapped to multiple tables (TPT)
        modelBuilder.Entity<Component>().UseTptMappingStrategy();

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

        // Configuration and its Options are stored as one JSON document in the Configuration
        // column of Controls, not as separate tables. The navigation is marked required, so every
        // Control is expected to carry one.
        modelBuilder.Entity<Control>()
            .OwnsOne(c => c.Configuration, owned =>
            {
                owned.ToJson();
                owned.ToTable("Controls", "dashboard");

                // Nested collection inside ControlSwitchConfigurationData
                owned.OwnsMany(cs => cs.Options, opts =>
                {
                    opts.ToTable("Controls", "dashboard");
                    // The key pairs the owner's shadow key with the option's own Id. The shadow
                    // key's name must stay ControlSwitchConfigurationDataControlId, as the
                    // snapshot records it.
                    opts.HasKey(o => new { ControlId = EF.Property<Guid>(o, "ControlSwitchConfigurationDataControlId"), o.Id });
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

        modelBuilder.Entity<DashBoardEntity>()
            .OwnsOne(d => d.Configuration, owned =>
            {
                owned.ToJson();
                owned.ToTable("Dashboards", "dashboard");

                owned.OwnsMany(cs => cs.Options, opts =>
                {
                    opts.ToTable("Dashboards", "dashboard");
                    // This uses the same layout as on Control, keyed through the shadow property
                    // ControlSwitchConfigurationDataDashBoardEntityId. Dashboards holds the JSON
                    // in its Configuration column.
                    opts.HasKey(o => new { DashBoardEntityId = EF.Property<Guid>(o, "ControlSwitchConfigurationDataDashBoardEntityId"), o.Id });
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

        // Picks every type in the domain assembly whose first listed interface is named
        // IStatusNameEntityBase. Only the name is compared, not the namespace.
        var enumTypes = assembly.GetTypes()
                                .Where(type => (type.IsClass || type.IsInterface) &&
                                               type.GetInterfaces().Any() && type.GetInterfaces().First().Name == typeof(IStatusNameEntityBase).Name);


        foreach (var typeToMap in enumTypes)
        {
            // Each picked type needs a public parameterless constructor and must implement
            // IStatusEntityTypeBase, or model building throws here. These maps run after
            // everything above, so any setting they repeat wins.
            var map = (IStatusEntityTypeBase)Activator.CreateInstance(typeToMap)!;
            map.Map(modelBuilder);

        }
       
        #endregion
    }
}
