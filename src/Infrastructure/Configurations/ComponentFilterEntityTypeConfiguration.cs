/*
 * Makes every query for ComponentFilter join rows also load their FilterQuery, so callers get it
 * without an explicit Include.
 */
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Text.Json;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class ComponentFilterEntityTypeConfiguration : IEntityTypeConfiguration<ComponentFilter>
    {
        public void Configure(EntityTypeBuilder<ComponentFilter> builder)
        {

            // A query can turn this off with IgnoreAutoIncludes.
            builder.Navigation(x => x.FilterQuery).AutoInclude();

        }
    }
}
