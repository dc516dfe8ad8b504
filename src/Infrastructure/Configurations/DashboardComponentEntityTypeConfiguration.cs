/*
 * Links each dashboard component to one dashboard through DashboardId. The dashboard lists its
 * components in DashboardComponents.
 */
using Dashboard.Backend.Domain.Models.Dashboards;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    internal class DashboardComponentEntityTypeConfiguration : IEntityTypeConfiguration<DashboardComponent>
    {
        public void Configure(EntityTypeBuilder<DashboardComponent> builder)
        {

            // EF Core conventions decide from the type of DashboardId whether this link is
            // optional and how deletes behave.
            builder.HasOne(a => a.Dashboard)
                .WithMany(u => u.DashboardComponents)
                .HasForeignKey(a => a.DashboardId);
        }
    }
}
