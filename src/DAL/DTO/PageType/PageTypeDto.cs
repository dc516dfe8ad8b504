/*
 * Carries a page type under plain names; PageTypeViewModel only wraps one of them.
 */
namespace Dashboard.Backend.DAL.DTO.PageType
{
    public class PageTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Slug { get; set; }
        /// <summary>
        /// Kept as one string, as PGT_Components is.
        /// </summary>
        public string Components { get; set; }
        public string CssClass { get; set; }
        public int? Status { get; set; }
        public bool? HasSubPage { get; set; }
    }

    public class PageTypeViewModel
    {
        public PageTypeDto PageTypeDto { get; set; }
    }
}
