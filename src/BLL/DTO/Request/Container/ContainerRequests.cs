/*
 * Container create and update bodies; update inherits every create field and adds Id, while
 * nullable ParentId, Order and Status may be left unset.
 */
namespace Dashboard.Backend.BLL.DTO.Request.Container
{
    public class CreateContainerDto
    {
        public int PageId { get; set; }
        public int? ParentId { get; set; }
        public string Name { get; set; }
        public string Slug { get; set; }
        public string Css { get; set; }
        public int? Order { get; set; }
        public int? Status { get; set; }
    }

    public class UpdateContainerDto : CreateContainerDto
    {
        public int Id { get; set; }
    }
}
