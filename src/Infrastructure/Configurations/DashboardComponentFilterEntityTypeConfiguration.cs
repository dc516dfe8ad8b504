/*
 * Always loads the FilterQuery of a dashboard component filter, and ties each such filter to one
 * dashboard component through DashboardComponentId.
 */
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Text.Json;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class DashboardComponentFilterEntityTypeConfiguration : IEntityTypeConfiguration<DashboardComponentFilter>
    {
        public void Configure(EntityTypeBuilder<DashboardComponentFilter> builder)
        {

            builder.Navigation(x => x.FilterQuery).AutoInclude();
            // Because DashboardComponentFilters is the inverse collection on the component, EF
            // keeps both sides in step when either is loaded or changed.
            builder.HasOne(a => a.DashboardComponent)
                .WithMany(u => u.DashboardComponentFilters)
                .HasForeignKey(a => a.DashboardComponentId);
        }
    }
}
