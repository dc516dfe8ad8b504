/*
 * Maps every dashboard entity type to one table with a discriminator column. Each entity's
 * Configuration, including its Options list, is stored as a single JSON column.
 */
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class DashboardEntityTypeConfiguration : IEntityTypeConfiguration<DashBoardEntity>
    {
        public void Configure(EntityTypeBuilder<DashBoardEntity> builder)
        {
            builder.UseTphMappingStrategy();

            builder
                .OwnsOne(control =>control.Configuration, ownedNavigationBuilder =>
                {
                    // With ToJson, the nested OwnsMany of Options becomes part of the same JSON
                    // document instead of a separate table.
                    ownedNavigationBuilder.ToJson();

                    ownedNavigationBuilder.OwnsMany(x => x.Options);

                });

        }
    }
}
