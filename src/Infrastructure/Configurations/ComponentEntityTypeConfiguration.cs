/*
 * Maps the base Component entity. Drill-down control filters live in owned rows nested two levels
 * deep. Each component has a data source that is always loaded, and it has a control. Components
 * link to filters through a ComponentFilter join entity with one row per pair. Component subtypes
 * are mapped table-per-type.
 */
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;
using System.Text.Json;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class ComponentEntityTypeConfiguration : IEntityTypeConfiguration<Component>
    {
       public void Configure(EntityTypeBuilder<Component> builder)
        {
            builder.OwnsMany(c => c.DrillDownControlFilters, df =>
            {
                // Each owned row gets its own Id key and a shadow ComponentId foreign key back to
                // its component, so one component can own many rows.
                df.HasKey("Id");
                df.Property<Guid>("ComponentId");
                df.WithOwner().HasForeignKey("ComponentId");

                df.OwnsMany(d => d.DrillDownFilters, f =>
                {
                    f.HasKey("Id");
                    // The nested filters point at their owner through a nullable shadow ControlId.
                    // That owner is the drill-down entry that contains them, not a Control entity.
                    f.Property<Guid?>("ControlId");
                    f.WithOwner().HasForeignKey("ControlId");
                });
            });

            builder.HasOne(x => x.DataSource)
                    .WithMany()
                    .HasForeignKey(x => x.DataSourceId);

            // Every component query brings its DataSource along without an explicit Include.
            builder.Navigation(x => x.DataSource).AutoInclude();


            // A control lists the components attached to it in DirectComponents.
            builder
                .HasOne(p => p.Control)
                .WithMany(c=> c.DirectComponents)
                .HasForeignKey(c=>c.ControlId);

            builder
             .HasMany(p => p.DirectFilters)
             .WithMany(x => x.Components)
             .UsingEntity<ComponentFilter>(
                  j => j
                   .HasOne(pt => pt.Filter)
                   .WithMany(x => x.ComponentFilters)
                   .HasForeignKey(pt => pt.FilterId).OnDelete(DeleteBehavior.NoAction),
                    j => j
                   .HasOne(pt => pt.Component)
                   .WithMany(t => t.DirectComponentFilters)
                   .HasForeignKey(pt => pt.ComponentId).OnDelete(DeleteBehavior.NoAction),
                   j =>
                   {
                       // The composite key allows each component and filter pair to be linked only
                       // once.
                       j.HasKey(t => new { t.ComponentId, t.FilterId });
                   });
            // With table-per-type, each Component subtype, such as the analysis component, keeps
            // its own columns in a separate table that is joined on the shared key.
            builder.UseTptMappingStrategy();


        }
        
    }
}
