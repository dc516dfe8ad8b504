/*
 * Names the DateFilter entity's table explicitly, so it does not follow the naming convention.
 */
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class DateFilterConfiguration : IEntityTypeConfiguration<DateFilter>
    {
        public void Configure(EntityTypeBuilder<DateFilter> builder)
        {
            builder.ToTable("DateFilter");
        }
    }
}
