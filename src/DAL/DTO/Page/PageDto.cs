/*
 * Carries a page to and from callers with flat names; dates travel as strings, and the page may
 * hold one sub-page and a list of pages of the same type.
 */
using Dashboard.Backend.BLL.DTO.Response.Page;

namespace Dashboard.Backend.DAL.DTO.Page
{
    public class PageDto
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public int? TypeId { get; set; }
        public int? Status { get; set; }
        public int? Order { get; set; }
        /// <summary>
        /// Text here while the page row keeps these as DateTime, so they must be formatted and
        /// parsed when copied to or from the row.
        /// </summary>
        public string OnlineDate { get; set; }
        public string OfflineDate { get; set; }
        public string Ids { get; set; }
        public string Title { get; set; }
        public string Slug { get; set; }
        public string Lang { get; set; }
        public string Description { get; set; }
        public string MetaTag { get; set; }
        public string MetaTitle { get; set; }
        public string ExtraMetaTag { get; set; }
        public string RedirectUrl { get; set; }
        public string CssClass { get; set; }
        public string Preview { get; set; }
        public string TypeName { get; set; }
        public bool? ShowInSearch { get; set; }
        public bool? ShowInSitemap { get; set; }
        public List<Language> Languages { get; set; }
        public Language Language { get; set; }
        public DateTime? CreateDate { get; set; }
        public bool HasSubPage { get; set; }
        public PageDto PageSubDto { get; set; }
        public List<PageDto> PageListDto { get; set; }
        /// <summary>
        /// Not nullable, like PAG_PublishStatus, so an unset value reads 0.
        /// </summary>
        public int PublishStatus { get; set; }
    }
}
