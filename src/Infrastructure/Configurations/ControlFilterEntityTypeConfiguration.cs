/*
 * Makes every query for ControlFilter join rows, which link controls to filters, also load their
 * FilterQuery without an explicit Include.
 */
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Text.Json;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class ControlFilterEntityTypeConfiguration : IEntityTypeConfiguration<ControlFilter>
    {
        public void Configure(EntityTypeBuilder<ControlFilter> builder)
        {

            // A query can skip this with IgnoreAutoIncludes.
            builder.Navigation(x => x.FilterQuery).AutoInclude();

        }
    }
}
