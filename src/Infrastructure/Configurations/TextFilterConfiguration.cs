/*
 * Stores the TextFilter entity in a table explicitly named TextFilter.
 */
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class TextFilterConfiguration : IEntityTypeConfiguration<TextFilter>
    {
        public void Configure(EntityTypeBuilder<TextFilter> builder)
        {
            builder.ToTable("TextFilter");
        }
    }
}
