/*
 * Carries a container's columns under plain names; PageId is required while parent, status and
 * order may be null.
 */
namespace Dashboard.Backend.DAL.DTO.Container
{
    public class ContainerDto
    {
        public int Id { get; set; }
        public int PageId { get; set; }
        public int? ParentId { get; set; }
        public int? Status { get; set; }
        public int? Order { get; set; }
        public string Name { get; set; }
        public string Slug { get; set; }
        public string Css { get; set; }
        public DateTime? CreateDate { get; set; }
    }
}
