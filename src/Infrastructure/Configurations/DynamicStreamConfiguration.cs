/*
 * Maps DynamicStream. Its data source and measures load with every query. Its data source,
 * measures, date dimensions and dimensions are linked without cascading deletes.
 */
using Dashboard.Backend.Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class DynamicStreamConfiguration : IEntityTypeConfiguration<DynamicStream>
    {
        public void Configure(EntityTypeBuilder<DynamicStream> builder)
        {
            builder.Navigation(x => x.DataSource).AutoInclude();
            builder.Navigation(x => x.Measures).AutoInclude();

            builder.HasOne(a => a.DataSource)
               .WithMany()
               .HasForeignKey(x => x.DataSourceId)
               .OnDelete(DeleteBehavior.NoAction);

            // Each measure row holds the owning stream's key in MeasureId. With no inverse
            // navigation, a measure can belong to at most one stream.
            builder
                 .HasMany(a => a.Measures)
                 .WithOne()
                 .HasForeignKey(x => x.MeasureId)
                 .OnDelete(DeleteBehavior.NoAction);

            // Date dimensions and dimensions are not auto-included, so a query must Include them
            // to read them.
            builder
                 .HasMany(a => a.DateDimensions)
                 .WithOne()
                 .HasForeignKey(x => x.DateDimensionId)
                 .OnDelete(DeleteBehavior.NoAction);

            builder
                 .HasMany(a => a.Dimensions)
                 .WithOne()
                 .HasForeignKey(x => x.DimensionId)
                 .OnDelete(DeleteBehavior.NoAction);
        }
    }
}
