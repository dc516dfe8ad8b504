/*
 * Serves CMS page and page-component rows, each direct query on a fresh context from the factory
 * that is disposed when the call ends. Page reads add fields the rows do not store: HasSubPage,
 * the parent in PageSub and a slash-joined slug path in Preview. Access checks walk a parent map
 * built from every page's id and parent id, so a claim on one page also grants every page below
 * it. Component reads bring the component, its type and the direct child rows.
 */
using System.Linq.Expressions;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Dashboard.Backend.BLL.Services
{
    public class PageService : ServiceBase, IPageService
    {
        public PageService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        /// <summary>
        /// The page with its type and its direct sub-pages (PageSubList, HasSubPage); withParent also
        /// loads the parent into PageSub, withPreview fills Preview with the full slug.
        /// </summary>
        public ServiceResult<Page> GetById(int id, bool withParent = true, bool withSubPages = true, bool withPreview = true)
        {
            using var db = Factory.CreateDbContext();
            // PageType is always loaded; the direct sub-pages join only when withSubPages is true.
            var query = db.Pages.Include(p => p.PageType).AsQueryable();
            if (withSubPages) query = query.Include(p => p.PageSubList);
            var page = query.FirstOrDefault(p => p.PAG_ID == id);
            // A missing id returns through Found with null before any of the extra queries run.
            if (page == null) return Found(page);
            // Counted by its own query, so HasSubPage is right even when withSubPages left
            // PageSubList unloaded.
            page.HasSubPage = db.Pages.Any(p => p.PAG_ParentID == id);
            // The parent is read untracked, so it is not fixed up into this context's graph; a
            // root page, with a null parent id, leaves PageSub unset.
            if (withParent && page.PAG_ParentID != null) page.PageSub = db.Pages.AsNoTracking().FirstOrDefault(p => p.PAG_ID == page.PAG_ParentID);
            // GetFullSlug opens its own context and queries once for each ancestor.
            if (withPreview) page.Preview = GetFullSlug(page);
            return Ok(page);
        }

        public ServiceResult<List<Page>> GetList(bool withParent = true, bool withSubPages = true, bool withPreview = true)
        {
            using var db = Factory.CreateDbContext();
            var query = db.Pages.Include(p => p.PageType).AsQueryable();
            // A tracked load links every page's PageSubList to the other loaded pages.
            var pages = (withSubPages ? query : query.AsNoTracking()).ToList();
            // One dictionary over the loaded rows serves both the parent lookup and the slug walk,
            // so Preview costs no further queries.
            var byId = pages.ToDictionary(p => p.PAG_ID);
            foreach (var page in pages)
            {
                // Scans the whole list for each page: HasSubPage is true when any loaded page
                // names this one as its parent.
                page.HasSubPage = pages.Any(p => p.PAG_ParentID == page.PAG_ID);
                // A parent id with no loaded row leaves PageSub null.
                if (withParent && page.PAG_ParentID != null) page.PageSub = byId.GetValueOrDefault(page.PAG_ParentID.Value);
                if (withPreview) page.Preview = FullSlug(page, id => byId.GetValueOrDefault(id));
            }
            return Ok(pages);
        }

        public ServiceResult<List<T>> GetListWithType<T>(Expression<Func<Page, bool>> predicate, Expression<Func<Page, T>> selector) =>
            Ok(GetPageListWithPredicateWithSelect(predicate, selector));

        /// <summary>The filter runs in the database, the selector on the loaded rows (it may call services).</summary>
        public List<T> GetPageListWithPredicateWithSelect<T>(Expression<Func<Page, bool>> predicate, Expression<Func<Page, T>> selector)
        {
            // A compiled selector is a plain delegate that cannot be translated to SQL, so it runs
            // on each row after the filtered rows are loaded.
            var select = selector.Compile();
            return Query<Page>(q => q.Where(predicate)).Select(select).ToList();
        }

        public ServiceResult<List<Page>> GetPageListWithPredicate(Expression<Func<Page, bool>> predicate) => Ok(Query<Page>(q => q.Where(predicate)));

        /// <summary>"parent/child" slug path from the root down to this page.</summary>
        public string GetFullSlug(Page page)
        {
            using var db = Factory.CreateDbContext();
            return FullSlug(page, id => db.Pages.AsNoTracking().FirstOrDefault(p => p.PAG_ID == id));
        }

        /// <summary>
        /// Walks up from the page through find, putting each ancestor's slug in front: page 5
        /// "child" with parent 3 "parent", whose own parent is null, gives "parent/child". The seen
        /// set ends the walk on a parent loop (3 pointing back to 5 stops it), and a parent that
        /// find cannot load ends it with the path gathered so far.
        /// </summary>
        static string FullSlug(Page page, Func<int, Page> find)
        {
            var slugs = new List<string> { page.PAG_Slug };
            var seen = new HashSet<int> { page.PAG_ID };
            for (var parent = page.PAG_ParentID; parent != null && seen.Add(parent.Value);)
            {
                var p = find(parent.Value);
                if (p == null) break;
                slugs.Insert(0, p.PAG_Slug);
                parent = p.PAG_ParentID;
            }
            return string.Join("/", slugs);
        }

        /// <summary>Without "Pages" claims every page is allowed; otherwise a page listed in them and the pages below it.</summary>
        public List<Page> GetAllowedPages(List<Page> pages, HttpContext context)
        {
            // Only claims of type "Pages" count; their values are compared as strings with each
            // page id's ToString.
            var allowed = context.User.Claims.Where(c => c.Type == "Pages").Select(c => c.Value).ToList();
            if (allowed.Count == 0) return pages;
            // Loaded once per call, so each page's ancestor walk runs in memory.
            var parents = ParentMap();
            return pages.Where(p => IsAllowed(p.PAG_ID, allowed, parents)).ToList();
        }

        /// <summary>
        /// Unlike GetAllowedPages, an empty list grants nothing here: IsAllowed finds no match and
        /// the result is null. An allowed page is read again by id through GetPageById.
        /// </summary>
        public Page UserLevelAllowedPageDetail(int pageId, List<string> allowedPageIds) =>
            IsAllowed(pageId, allowedPageIds, ParentMap()) ? GetPageById(pageId) : null;

        Dictionary<int, int?> ParentMap()
        {
            using var db = Factory.CreateDbContext();
            return db.Pages.AsNoTracking().ToDictionary(p => p.PAG_ID, p => p.PAG_ParentID);
        }

        /// <summary>
        /// Tests the page and then each ancestor against the allowed ids: with allowed ["3"] and
        /// page 5 whose parent is 3, 5 fails and 3 matches, so the result is true. The walk returns
        /// false at a root, at an id missing from the map (so a listed id whose page is gone still
        /// fails) or when an id repeats in a parent loop.
        /// </summary>
        static bool IsAllowed(int pageId, List<string> allowed, Dictionary<int, int?> parents)
        {
            var seen = new HashSet<int>();
            for (int? id = pageId; id != null && parents.ContainsKey(id.Value) && seen.Add(id.Value); id = parents[id.Value])
                if (allowed.Contains(id.Value.ToString())) return true;
            return false;
        }

        public ServiceResult<Page> Add(Page page) => Save(page, EntityState.Added);

        public ServiceResult<Page> Update(Page page) => Save(page, EntityState.Modified);

        public ServiceResult<Page> Delete(Page page) => Save(page, EntityState.Deleted);

        public Page GetPageById(int id) => Query<Page>(q => q.Where(p => p.PAG_ID == id)).FirstOrDefault();

        /// <summary>
        /// Direct children only, in PAG_Order.
        /// </summary>
        public ServiceResult<List<Page>> GetSubPageList(int id) => Ok(Query<Page>(q => q.Where(p => p.PAG_ParentID == id).OrderBy(p => p.PAG_Order)));
    }

    public class PageComponentService : ServiceBase, IPageComponentService
    {
        public PageComponentService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        /// <summary>Rows with their component (and its type) and their direct children.</summary>
        List<PageComponent> Find(Expression<Func<PageComponent, bool>> filter) =>
            Query<PageComponent>(q => (filter == null ? q : q.Where(filter)).Include(p => p.PComponent).ThenInclude(c => c.ComponentType).Include(p => p.subPcoms));

        /// <summary>The added row gets an empty child list, so a model built from it reads its children (added later, each in its own context) from the store.</summary>
        public ServiceResult<PageComponent> Add(PageComponent pcom)
        {
            pcom.subPcoms ??= new List<PageComponent>();
            return Save(pcom, EntityState.Added);
        }

        public ServiceResult<PageComponent> Update(PageComponent pcom) => Save(pcom, EntityState.Modified);

        public ServiceResult<PageComponent> Delete(PageComponent pcom) => Save(pcom, EntityState.Deleted);

        public ServiceResult<List<PageComponent>> GetList(Expression<Func<PageComponent, bool>> filter = null) => Ok(Find(filter));

        /// <summary>The row as Find gives it, with its page too (Publish names it in the admins' notice).</summary>
        public ServiceResult<PageComponent> GetById(int id) =>
            Found(Query<PageComponent>(q => q.Where(p => p.PCOM_ID == id).Include(p => p.PComponent).ThenInclude(c => c.ComponentType).Include(p => p.subPcoms).Include(p => p.Page)).FirstOrDefault());

        /// <summary>
        /// With several matches the first row the database returns is used, as Find sets no order.
        /// </summary>
        public ServiceResult<PageComponent> GetByPredicate(Expression<Func<PageComponent, bool>> predicate) => Found(Find(predicate).FirstOrDefault());

        public ServiceResult<PageComponent> GetByPcomComponentId(int componentId) => Found(Find(p => p.PCOM_ComponentID == componentId).FirstOrDefault());

        /// <summary>
        /// Unlike the page version, both the filter and the selector are translated to SQL, so the
        /// selector may use only what EF Core can translate, and no related rows are included.
        /// </summary>
        public ServiceResult<List<T>> GetListWithType<T>(Expression<Func<PageComponent, bool>> predicate, Expression<Func<PageComponent, T>> selector)
        {
            using var db = Factory.CreateDbContext();
            return Ok(db.PageComponents.Where(predicate).Select(selector).ToList());
        }

        /// <summary>
        /// Top-level rows of the page (no parent row), sorted by PCOM_Order in memory after Find
        /// has loaded them.
        /// </summary>
        public ServiceResult<List<PageComponent>> GetPageParentPcoms(int pageId) =>
            Ok(Find(p => p.PCOM_PageID == pageId && p.PCOM_ParentID == null).OrderBy(p => p.PCOM_Order).ToList());
    }
}
