/*
 * Flat transfer shapes for components, their types and their parsed property bag, with plain names
 * in place of the prefixed column names.
 */
namespace Dashboard.Backend.DAL.DTO
{
    public class ComponentDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public string Slug { get; set; }
        public int? TypeId { get; set; }
        public int? Status { get; set; }
        public int? ParentId { get; set; }
        public int? Order { get; set; }
        public DateTime? CreateDate { get; set; }
        public bool? ShowInList { get; set; }
        /// <summary>
        /// Holds the parsed property bag rather than the JSON string kept in COM_Properties.
        /// </summary>
        public PropertiesDto Properties { get; set; }
    }

    public class ComponentTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Slug { get; set; }
        public int? Status { get; set; }
    }

    /// <summary>
    /// Has the same fields as the entity-side PropertyModel, so one JSON text fits either class.
    /// </summary>
    public class PropertiesDto
    {
        public string description { get; set; }
        public string image { get; set; }
        public bool required { get; set; }
        public string maxlength { get; set; }
        public string filetypes { get; set; }
        public string items { get; set; }
        public string imageSize { get; set; }
        public string pagetype { get; set; }
    }
}
