/*
 * Maps the Control entity. Its filter values are stored as JSON text, its TempConfiguration column
 * is required, and it links to filters many-to-many through the ControlFilter join entity.
 */
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Text.Json;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public partial class ControlEntityTypeConfiguration : IEntityTypeConfiguration<Control>
    {
        /// <summary>
        /// The JSON conversion passes null options, so default System.Text.Json settings apply:
        /// property names are written as declared and matched case-sensitively when read back.
        /// </summary>
        public void Configure(EntityTypeBuilder<Control> builder)
        {
            // The filter values are kept as one JSON column.
            builder.Property(x => x.FilterValues)
                .HasConversion(
                    v => JsonSerializer.Serialize(v, (JsonSerializerOptions?)null),
                    v => JsonSerializer.Deserialize<List<StreamControlFilters>>(v, (JsonSerializerOptions?)null)!);

            // IsRequired makes the column non-nullable, so the database rejects saving a control
            // whose TempConfiguration is null.
            builder.Property(x => x.TempConfiguration).IsRequired();

            // The composite key on ControlFilter means a given control and filter can be linked
            // only once; deleting either side deletes the link.
            builder
                .HasMany(p => p.Filters)
                .WithMany(x => x.Controls)
                .UsingEntity<ControlFilter>(
                    j => j
                        .HasOne(pt => pt.Filter)
                        .WithMany(x => x.ControlFilters)
                        .HasForeignKey(pt => pt.FilterId).OnDelete(DeleteBehavior.Cascade),
                    j => j
                        .HasOne(pt => pt.Control)
                        .WithMany(t => t.DirectControlFilters)
                        .HasForeignKey(pt => pt.ControlId).OnDelete(DeleteBehavior.Cascade),
                    j =>
                    {
                        // ControlId leads the key, which suits looking up all filters for one
                        // control.
                        j.HasKey(t => new { t.ControlId, t.FilterId });
                    });
        }
    }
}
