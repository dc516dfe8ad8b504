/*
 * Makes every query for FilterQuery also load its DataSource. ComponentFilter, ControlFilter and
 * DashboardComponentFilter auto-include FilterQuery, so their queries bring the data source too.
 */
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class FilterQueryEntityTypeConfiguration : IEntityTypeConfiguration<FilterQuery>
    {
        public void Configure(EntityTypeBuilder<FilterQuery> builder)
        {
            builder.Navigation(x => x.DataSource).AutoInclude();

        }
    }
}
