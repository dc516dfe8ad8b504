using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public partial class AnalysisComponentTypeConfiguration : IEntityTypeConfiguration<Domain.Models.Components.AnalysisComponent>
    {
    }
}
