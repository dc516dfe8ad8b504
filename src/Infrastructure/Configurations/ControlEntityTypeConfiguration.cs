using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Text.Json;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public partial class ControlEntityTypeConfiguration : IEntityTypeConfiguration<Control>
    {
       
    }
}
