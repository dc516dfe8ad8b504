/*
 * Gives MultiSelectFilter its own table, named MultiSelectFilter explicitly instead of by
 * convention.
 */
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class MultiSelectFilterConfiguration : IEntityTypeConfiguration<MultiSelectFilter>
    {
        public void Configure(EntityTypeBuilder<MultiSelectFilter> builder)
        {
            builder.ToTable("MultiSelectFilter");

        }
    }
}
