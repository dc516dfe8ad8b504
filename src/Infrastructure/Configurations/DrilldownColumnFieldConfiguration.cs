/*
 * Sets up DrilldownColumnField as a link row with a parent end and a child end. The parent lists
 * it in ChildDrilldownColumns and the child lists it in ParentDrilldownColumns.
 */
using Dashboard.Backend.Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Dashboard.Backend.Infrastructure.Configurations
{
    public class DrilldownColumnFieldConfiguration : IEntityTypeConfiguration<DrilldownColumnField>
    {
        public void Configure(EntityTypeBuilder<DrilldownColumnField> builder)
        {
            // Define the foreign key properties
            builder
                .HasOne(e => e.Parent)
                .WithMany(e => e.ChildDrilldownColumns)
                .HasForeignKey(e => e.ParentId)
                .OnDelete(DeleteBehavior.Restrict);

            // With Restrict on both ends, neither the parent nor the child can be deleted while a
            // link row still refers to it.
            builder
                .HasOne(e => e.Child)
                .WithMany(e => e.ParentDrilldownColumns)
                .HasForeignKey(e => e.ChildId)
                .OnDelete(DeleteBehavior.Restrict);
        }
    }
}
