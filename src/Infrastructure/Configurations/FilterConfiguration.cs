/*
 * Links each filter to a dynamic stream, which lists it in Filters, and declares the filter side
 * of the component-filter join.
 */
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Text.Json;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class FilterConfiguration : IEntityTypeConfiguration<Filter>
    {
        public void Configure(EntityTypeBuilder<Filter> builder)
        {

            // NoAction leaves the delete of a stream that still has filters to the database
            // foreign key, which blocks it.
            builder.HasOne(x => x.DynamicStream)
                 .WithMany(x => x.Filters)
                 .HasForeignKey(x => x.DynamicStreamId)
                 .OnDelete(DeleteBehavior.NoAction);

            builder.HasMany(x => x.ComponentFilters)
                .WithOne(x => x.Filter)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
