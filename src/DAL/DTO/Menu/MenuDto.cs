/*
 * Carries one menu entry under plain names.
 */
namespace Dashboard.Backend.DAL.DTO.Menu
{
    public class MenuDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public string Image { get; set; }
        public string Slug { get; set; }
        public string Target { get; set; }
        public string MenuClass { get; set; }
        public string Description { get; set; }
        public int? Order { get; set; }
        public int? ParentId { get; set; }
        public int? Status { get; set; }
        /// <summary>
        /// Children of this entry, of the same type, so a menu nests to any depth; the list is null
        /// until something sets it.
        /// </summary>
        public List<MenuDto> SubMenus { get; set; }
    }
}
