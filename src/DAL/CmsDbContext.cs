/*
 * Defines the EF Core context for the content store: one DbSet per table, then in OnModelCreating
 * a pass over every discovered entity that relaxes nullability and foreign-key deletes, followed
 * by seed rows for operation claims and component types. The seed ids come straight from the
 * static Claims dictionary and the slug array, so those two collections fix primary keys that
 * stored data refers to.
 */
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Entity.Core;
using Microsoft.EntityFrameworkCore;
using File = Dashboard.Backend.DAL.Entity.File;

namespace Dashboard.Backend.DAL
{
    /// <summary>
    /// The content-management store. Tables and columns come from the entity attributes.
    /// </summary>
    public class CmsDbContext : DbContext
    {
        /// <summary>
        /// Options, provider and connection included, come from the caller; the repositories create
        /// contexts through an IDbContextFactory of this type.
        /// </summary>
        public CmsDbContext(DbContextOptions<CmsDbContext> options) : base(options) { }

        public DbSet<Page> Pages { get; set; }
        public DbSet<PageComponent> PageComponents { get; set; }
        public DbSet<Component> Components { get; set; }
        public DbSet<ComponentType> ComponentTypes { get; set; }
        public DbSet<PageType> PageTypes { get; set; }
        public DbSet<Container> Containers { get; set; }
        public DbSet<Menu> Menus { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<File> Files { get; set; }
        public DbSet<FileType> FileTypes { get; set; }
        public DbSet<Form> Forms { get; set; }
        public DbSet<FormData> FormDatas { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<OperationClaim> OperationClaims { get; set; }
        public DbSet<UserOperationClaim> UserOperationClaims { get; set; }
        public DbSet<Package> Packages { get; set; }
        public DbSet<Log> Logs { get; set; }

        /// <summary>Operation claims: 1 is the admin claim, the others are the Permissions:n policies.</summary>
        public static readonly Dictionary<int, string> Claims = new()
        {
            [1] = "Admin", [250] = "Bileşen ekleme", [251] = "Bileşen düzenleme", [252] = "Bileşen silme", [253] = "Bileşen görüntüleme",
            [500] = "Container listeleme", [600] = "Dosya listeleme", [601] = "Dosya yükleme", [602] = "Dosya silme",
            [604] = "Klasör ekleme", [605] = "Klasör düzenleme", [606] = "Klasör silme", [607] = "Dosya adı değiştirme"
        };

        static readonly string[] ComponentTypeSlugs =
            { "text", "editor", "dropdown", "image", "file", "number", "date", "page", "checklist", "page_ref_comp", "program", "dummy", "custom_data", "ref_comp" };

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The project compiles with nullable annotations: text columns are still optional, and
            // no delete cascades (callers remove children first).
            foreach (var property in modelBuilder.Model.GetEntityTypes().SelectMany(t => t.GetProperties()).Where(p => p.ClrType == typeof(string) || p.ClrType == typeof(byte[])))
                property.IsNullable = true;
            // These loops only reach entity types already in the model, those found from the DbSet
            // properties and their navigations, so an entity added further down in this method
            // would not be covered.
            foreach (var foreignKey in modelBuilder.Model.GetEntityTypes().SelectMany(t => t.GetForeignKeys()))
                foreignKey.DeleteBehavior = DeleteBehavior.Restrict;
            // Seeds one row per dictionary entry with the key as OC_ID and status 1; changing a
            // key or name here changes the seed data in the next migration.
            modelBuilder.Entity<OperationClaim>().HasData(Claims.Select(c => new OperationClaim { OC_ID = c.Key, OC_Name = c.Value, OC_Status = 1 }));
            // Ids are position plus one: "text" gets 1 and "ref_comp" 14, so inserting or
            // reordering slugs shifts ids; name and slug are the same string.
            modelBuilder.Entity<ComponentType>().HasData(ComponentTypeSlugs.Select((s, i) => new ComponentType { CMT_ID = i + 1, CMT_Name = s, CMT_Slug = s, CMT_Status = 1 }));
        }
    }
}
