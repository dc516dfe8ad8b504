/*
 * Maps the analysis component entity for Entity Framework Core. Two list properties are stored as
 * JSON text using default System.Text.Json settings. The three axis navigations are loaded with
 * every query. The link to a dynamic stream is set up without cascading deletes.
 */
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Controls;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Text.Json;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public partial class AnalysisComponentTypeConfiguration : IEntityTypeConfiguration<Domain.Models.Components.AnalysisComponent>
    {
        public void Configure(EntityTypeBuilder<Domain.Models.Components.AnalysisComponent> builder)
        {
            // The stream filters and the extra Y-axis columns are each kept as one JSON column.
            builder.Property(x => x.StreamFilters)
                .HasConversion(
                    v => JsonSerializer.Serialize(v, (JsonSerializerOptions?)null),
                    v => JsonSerializer.Deserialize<List<StreamControlFilters>>(v, (JsonSerializerOptions?)null)!);

            // The same JSON round trip applies here: the list is written whole on save and rebuilt
            // from the text on load.
            builder.Property(x => x.YAxisModes)
                .HasConversion(
                    v => JsonSerializer.Serialize(v, (JsonSerializerOptions?)null),
                    v => JsonSerializer.Deserialize<List<ColumnField>>(v, (JsonSerializerOptions?)null));

            // GetQuery reads the axes, so they load with every analysis component.
            builder.Navigation(x => x.FirstXAxis).AutoInclude();
            builder.Navigation(x => x.SecondXAxis).AutoInclude();
            builder.Navigation(x => x.YAxis).AutoInclude();

            // Many analysis components may point at one dynamic stream. NoAction leaves deletes to
            // the database foreign key, so deleting a stream that components still reference fails
            // instead of removing or changing those components.
            builder.HasOne(x => x.DynamicStream)
                .WithMany()
                .HasForeignKey(x => x.DynamicStreamId)
                .OnDelete(DeleteBehavior.NoAction);
        }
    }
}
