/*
 * Serves the dashboard's page-tree API. Its actions list, search, read, create, edit, move, copy,
 * delete and restore pages, and it can also ask remote hosts to clear a page from their caches.
 * Every action goes through injected services for pages, page types, containers, components and
 * page components, and turns exceptions into a GenericResponse carrying a generic message. Access
 * is narrowed by the caller's "Pages" claims, each holding one page ID; a caller with no such
 * claims sees and changes every page. Creating or copying a page saves it first to get its ID,
 * then writes language JSON, containers and component trees that point to that ID, so the save
 * order matters.
 */
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using AutoMapper;
using AutoMapper.Execution;
using Dashboard.Backend.BLL.Constant;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.DTO.Response.Page;
using Dashboard.Backend.BLL.DTO.Response.Cache;
using Dashboard.Backend.BLL.Helpers;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL.DTO.Page;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Enums;
using Ionic.Zip;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Net.Http.Headers;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Serilog;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.AspNetCore.Hosting;

namespace Dashboard.Backend.Controllers
{
    [Route("[controller]/")]
    [ApiController]
    public class PageController : Controller
    {
        private readonly ILogger<PageController> _logger;
        private IPageService _PageService;
        private IPageTypeService _PageTypeService;
        private IPageComponentService _pageComponentService;
        private IComponentService _componentService;
        private IComponentTypeService _componentTypeService;
        private IMapper _mapper;
        /// <summary>
        /// Configuration keys read here are BaseConfig:UploadPath, UiDomain, BaseConfig:UiDomain,
        /// BaseConfig:CacheClearUrl and BaseConfig:CacheToken. The two UiDomain keys are separate
        /// entries, and different actions read different ones.
        /// </summary>
        public IConfiguration Configuration { get; }
        private ILogService _logService;
        private IUserService _userService;
        private IAuthManager _authManager;
        /// <summary>
        /// Filled only by Recursive. Controllers are created per request by default, so the list
        /// starts empty for each request and grows across Recursive calls within that request.
        /// </summary>
        private List<string> _pageList = new List<string>();
        private IContainerService _containerService;
        public PageController(
            IComponentTypeService componentTypeService,
            IComponentService componentService,
            IPageComponentService pageComponentService,
            IPageTypeService PageTypeService,
            IMapper mapper,
            IPageService PageService,
            IConfiguration configuration,
            ILogService logService,
            IUserService userService,
            IAuthManager authManager,
            IContainerService containerService,
            ILogger<PageController> logger)
        {
            Configuration = configuration;
            _PageService = PageService;
            _PageTypeService = PageTypeService;
            _pageComponentService = pageComponentService;
            _componentService = componentService;
            _componentTypeService = componentTypeService;
            _mapper = mapper;
            _logService = logService;
            _userService = userService;
            _authManager = authManager;
            _containerService = containerService;
            _logger = logger;
        }
        // GET
        [HttpGet("list")]
        public async Task<GenericResponse<System.Collections.Generic.List<PageDto>>> List(int? parentId, int publishstatus = 0)
        {
            // The method contains no await, so it completes synchronously despite its async
            // signature. The same holds for most actions below.
            var response = new GenericResponse<System.Collections.Generic.List<PageDto>>();
            List<Page> pages = new List<Page>();
            try
            {

                // Each "Pages" claim carries one page ID as text. An empty list means the caller
                // is unrestricted, so the else branch drops the ID filter altogether.
                var allowedPage = this.HttpContext.User.Claims.Where(t => t.Type == "Pages").Select(s => s.Value).ToList();
                if (allowedPage.Count > 0)
                {
                    // parentId 0 selects root pages (null parent), and any other value selects
                    // that page's direct children. Only rows whose publish status equals
                    // publishstatus (0 by default) are kept. For restricted callers a row must
                    // also have its own ID claimed, so a child is hidden unless it is claimed
                    // itself. The type name comes from one page-type lookup per row. Results are
                    // sorted by PAG_Order, and ties put the highest ID first.
                    pages = _PageService.GetPageListWithPredicateWithSelect<Page>(t => (parentId == 0 ? t.PAG_ParentID == null : t.PAG_ParentID == parentId) && t.PAG_PublishStatus == publishstatus && allowedPage.Contains(t.PAG_ID.ToString()),
                        t => new Page()
                        {
                            PAG_Title = t.PAG_Title,
                            PAG_ID = t.PAG_ID,
                            PAG_Status = t.PAG_Status,
                            PAG_Slug = t.PAG_Slug,
                            PAG_Order = t.PAG_Order,
                            PAG_ParentID = t.PAG_ParentID,
                            PAG_Lang = t.PAG_Lang,
                            PAG_TypeName = _PageTypeService.GetById((int)t.PAG_TypeID).PGT_Name
                        }).OrderBy(t => t.PAG_Order).ThenByDescending(t => t.PAG_ID).ToList();
                }
                else
                {
                    // Same query as above without the claim filter, used when the caller has no
                    // "Pages" claims.
                    pages = _PageService.GetPageListWithPredicateWithSelect<Page>(t => (parentId == 0 ? t.PAG_ParentID == null : t.PAG_ParentID == parentId) && t.PAG_PublishStatus == publishstatus,
                        t => new Page()
                        {
                            PAG_Title = t.PAG_Title,
                            PAG_ID = t.PAG_ID,
                            PAG_Status = t.PAG_Status,
                            PAG_Slug = t.PAG_Slug,
                            PAG_Order = t.PAG_Order,
                            PAG_ParentID = t.PAG_ParentID,
                            PAG_Lang = t.PAG_Lang,
                            PAG_TypeName = _PageTypeService.GetById((int)t.PAG_TypeID).PGT_Name
                        }).OrderBy(t => t.PAG_Order).ThenByDescending(t => t.PAG_ID).ToList();

                }
                // The upload path prefixes each preview. A missing key gives null here, and the
                // EndsWith call below would then throw into the catch.
                var uploadpath = Configuration["BaseConfig:UploadPath"];
                foreach (Page pg in pages)
                {
                    pg.Preview = _PageService.GetFullSlug(pg);

                    // One trailing slash is trimmed from the upload path before joining. So
                    // "files/" and "files" both give "files/about/team" when GetFullSlug returns
                    // "about/team".
                    pg.Preview = (uploadpath.EndsWith("/") ? uploadpath.Substring(0, uploadpath.Length - 1) : uploadpath) + "/" + pg.Preview;
                }
                response.data = _mapper.Map<System.Collections.Generic.List<Page>, System.Collections.Generic.List<PageDto>>(pages);
                response.success = true;
                return response;
            }
            catch (Exception ex)
            {
                // Any failure, including a lookup or mapping error, is logged and returned as a
                // generic failure instead of propagating to the client.
                _logger.LogError(ex, "Error in Page/List");
                response.message = "Bir hata oluştu";
                response.success = false;
                return response;
            }
        }
        [HttpGet("multipages")]
        public async Task<GenericResponse<System.Collections.Generic.List<string>>> MultiPages(int typeid)
        {
            var response = new GenericResponse<System.Collections.Generic.List<string>>();
            try
            {
                var multimodel = new System.Collections.Generic.List<MultiModelDto>();
                var strings = new System.Collections.Generic.List<string>();
                // Starts from the full page list and applies the caller's claim filter before
                // narrowing by status and type.
                var list = _PageService.GetList(false, false).Data;
                list = _PageService.GetAllowedPages(list, HttpContext);

                List<Page> enumrableList = new List<Page>();
                // typeid 0 means any page type. In both branches only pages with status 1 and
                // publish status 0 survive.
                if (typeid == 0)
                {
                    enumrableList = list.Where(t => t.PAG_Status == 1 && t.PAG_PublishStatus == 0).ToList();
                }
                else
                {
                    enumrableList = list.Where(t => t.PAG_Status == 1 && t.PAG_TypeID == typeid && t.PAG_PublishStatus == 0).ToList();
                }
                // Each entry is "id|title". For example, page 12 titled About gives "12|About". A
                // "|" inside a title is not escaped, so a reader should split on the first one
                // only.
                strings = enumrableList.Select(t => $"{t.PAG_ID}|{t.PAG_Title}").ToList();
                response.data = strings;
                response.success = true;
                return response;
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks, this one leaves success untouched and only sets
                // the message.
                _logger.LogError(ex, "Error in Page/MultiPages");
                response.message = "Bir hata oluştu";
                return response;
            }
        }

        [HttpGet("listwithlang")]
        public async Task<GenericResponse<System.Collections.Generic.List<PageDto>>> ListWithLang(string lang = "tr", bool withRoot = false)
        {
            var response = new GenericResponse<System.Collections.Generic.List<PageDto>>();
            try
            {
                // A literal "null" string from the query is treated like a missing value and
                // replaced by "tr".
                if (lang != null && lang == "null")
                {
                    lang = "tr";
                }
                var viewModel = new PageViewModel();
                // Only the fields needed for the tree are projected: ID, parent, title, slug,
                // preview and order.
                var list = _PageService.GetListWithType<Page>(t => t.PAG_Lang == lang,
                    _page => new Page()
                    {
                        PAG_ID = _page.PAG_ID,
                        PAG_ParentID = _page.PAG_ParentID,
                        PAG_Title = _page.PAG_Title,
                        PAG_Slug = _page.PAG_Slug,
                        Preview = _page.Preview,
                        PAG_Order = _page.PAG_Order
                    }).Data;
                // orderByParent flattens the list into depth-first tree order and overwrites each
                // title with the page's full slug. That way the client sees the path instead of
                // the bare title.
                viewModel.Pages = orderByParent(list);
                var returnList = _mapper.Map<System.Collections.Generic.List<Page>, System.Collections.Generic.List<PageDto>>(viewModel.Pages);
                // The synthetic root entry (Id 0) is prepended only for Turkish. Inside this
                // branch the ternary therefore always picks Messages.RootPageTR.
                if (withRoot && lang == "tr")
                {
                    returnList.Insert(0, new PageDto() { Id = 0, Ids = "0", Title = lang == "tr" ? Messages.RootPageTR : Messages.RootPageEn });
                }

                // Ids mirrors Id as text for every row, the synthetic root included.
                foreach (var page in returnList)
                {
                    page.Ids = page.Id.ToString();
                }
                response.data = returnList;
                response.success = true;
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Page/ListWithLang");
                response.message = "Bir hata oluştu";
                response.success = false;
                return response;
            }
        }

        [HttpGet("pagesearch")]
        public async Task<GenericResponse<System.Collections.Generic.List<PageDto>>> PageSearch(string title)
        {
            var response = new GenericResponse<System.Collections.Generic.List<PageDto>>();
            List<Page>? pages = new List<Page>();
            try
            {
                // Every page is loaded once and filtered in memory. A service failure is passed
                // straight back with its own message.
                var allPages = _PageService.GetList(false, false);
                if (!allPages.Success)
                {
                    response.message = allPages.Message;
                    response.success = false;
                    return response;
                }

                // Matching is case-insensitive through ToUpper on both sides and skips untitled
                // pages. An empty or whitespace title leaves pages empty, which ends in the
                // not-found reply below.
                if (!string.IsNullOrWhiteSpace(title))
                {
                    pages = allPages.Data.Where(t => !string.IsNullOrWhiteSpace(t.PAG_Title) && t.PAG_Title.ToUpper().Contains(title.ToUpper()))
                        .OrderBy(t => t.PAG_Order).ThenByDescending(t => t.PAG_ID).ToList();
                }
                
                if (!pages.Any())
                {
                    response.success = false;
                    response.message = "Aradığınız kriterlere uygun sayfa bulunamadı.";
                    return response;
                }
                // The claim filter runs after the not-found check. A restricted caller whose
                // matches all lie outside their pages therefore gets success with an empty list
                // instead of the not-found message.
                pages = _PageService.GetAllowedPages(pages, HttpContext);
                foreach (Page pg in pages)
                {
                    // PAG_Slug is overwritten with the full slug. Preview becomes the top-level
                    // UiDomain value plus "/" and that slug, with no trailing-slash trimming as
                    // done in List and Detail.
                    pg.Preview = _PageService.GetFullSlug(pg);
                    pg.PAG_Slug = pg.Preview;
                    pg.Preview = Configuration["UiDomain"] + "/" + pg.Preview;
                }

                var data = new System.Collections.Generic.List<PageDto>();

                // pages is non-empty whenever this point is reached, so data is always the mapped
                // list. The empty initial value is only a fallback.
                if (pages.Any())
                {
                    data = _mapper.Map<System.Collections.Generic.List<Page>, System.Collections.Generic.List<PageDto>>(pages);
                }
                response.data = data;
                response.success = true;
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Page/PageSearch");
                response.message = "Bir hata oluştu";
                response.success = false;
                return response;
            }
        }

        [HttpGet("detail")]
        public async Task<GenericResponse<PageDto>> Detail(int pageID)
        {
            var response = new GenericResponse<PageDto>();
            try
            {

                // Same claim list as in List. An empty list skips the per-user check below.
                var allowedPage = this.HttpContext.User.Claims.Where(t => t.Type == "Pages").Select(s => s.Value).ToList();
                // The second argument is passed through to the service unchanged, as it is in the
                // other lookups of this controller.
                var serviceResult = _PageService.GetById(pageID, false);
                if (!serviceResult.Success)
                {
                    response.message = Messages.ContentNotFound;
                    response.success = false;
                    return response;
                }

                var page = serviceResult.Data;
                // For restricted callers the page is replaced by the service's claim check. A null
                // result skips the block below and falls through to the not-found reply after the
                // try.
                if (allowedPage.Count > 0)
                {
                    page = _PageService.UserLevelAllowedPageDetail(serviceResult.Data.PAG_ID, allowedPage);
                }

                if (page != null)
                {
                    // The DTO is mapped from serviceResult.Data; page only acts as the permission
                    // gate.
                    var data = _mapper.Map<Page, PageDto>(serviceResult.Data);
                    // Always true at this point, because a failed lookup already returned above.
                    if (serviceResult.Success)
                    {
                        // The page's own language entry pairs its language code and ID with the
                        // UiDomain setting plus the stored Preview.
                        data.Language = new Language(serviceResult.Data.PAG_Lang, serviceResult.Data.PAG_ID, Configuration["UiDomain"] + "/" + serviceResult.Data.Preview);
                        // PAG_Language holds a JSON array of Language objects, the shape that Add,
                        // Copy and Edit write. A null or malformed value is handed to the
                        // deserializer as is.
                        var languages = JsonConvert.DeserializeObject<List<Language>>(serviceResult.Data.PAG_Language);
                        data.Languages = languages;
                    }
                    // This reads BaseConfig:UiDomain, not the top-level UiDomain used for the
                    // language entry above.
                    string uploadpath = Configuration["BaseConfig:UiDomain"];

                    // One trailing slash is trimmed, so "site/" and "site" both give "site/" plus
                    // the mapped preview.
                    data.Preview = ((uploadpath.EndsWith("/") ? uploadpath.Substring(0, uploadpath.Length - 1) : uploadpath) + "/" + data.Preview);
                    response.success = true;
                    response.data = data;
                    return response;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Page/Detail");
                response.message = "Bir hata oluştu";
                response.success = false;
                return response;
            }
            response.message = Messages.ContentNotFound;
            response.success = false;
            return response;
        }
        [HttpPost("Add")]
        public async Task<GenericResponse<Page>> Add([FromBody] PageDto page)
        {
            var response = new GenericResponse<Page>();
            // The token's user ID is resolved before any work. It is needed only for the audit log
            // entry, but a missing or invalid token stops the request here.
            var user = await _authManager.GetUserIdFromTokenAsync(Request);
            if (user == null || !user.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }
            try
            {
                // By the rule of ParentInClaimedPages, a restricted caller cannot create root
                // pages, since parent 0 or null is refused for them.
                if (!ParentInClaimedPages(page.ParentId))
                {
                    response.success = false;
                    response.message = "Sadece yetkiniz olan sayfalarda yeni sayfa ekleyebilirsiniz";
                    return response;
                }
                var pageServiceResult = _PageService.GetList(false, false);
                if (pageServiceResult.Data != null && pageServiceResult.Data.Any())
                {
                    // Slugs must be unique among siblings. ParentId 0 is compared against root
                    // pages (null parent), and any other value against pages sharing that parent.
                    // The whole list is loaded and searched in memory.
                    var slugControl = pageServiceResult.Data.FirstOrDefault(x =>
                        page.ParentId == 0
                            ? x.PAG_ParentID == null && x.PAG_Slug == page.Slug
                            : x.PAG_ParentID == page.ParentId && x.PAG_Slug == page.Slug);
                    if (slugControl != null)
                    {
                        response.success = false;
                        response.message = "Sayfa slug'ı aynı yerde kullanılmaktadır.";
                        return response;
                    }
                }

                // The page type supplies the CSS class and the list of default components. TypeId
                // is turned to text and parsed back, so text that is not a number throws into the
                // catch.
                var pageType = _PageTypeService.GetById(int.Parse(page.TypeId.ToString()));
                // 0 is the client's marker for the root and is stored as null.
                if (page.ParentId == 0)
                {
                    page.ParentId = null;
                }
                Dashboard.Backend.DAL.Entity.Page Page = new Dashboard.Backend.DAL.Entity.Page();
                // The creator comes from the "id" claim. If the claim is missing or not numeric,
                // PAG_CreatorID is left unset instead of failing the request.
                if (Int32.TryParse(this.HttpContext.User.Claims.Where(t => t.Type == "id").Select(t => t.Value).FirstOrDefault(), out int userId))
                {
                    Page.PAG_CreatorID = userId;
                }

                Page.PAG_OnlineDate = null;
                // OnlineDate is read as day.month.year split on dots. In each part only the text
                // before a space counts, so a trailing time is dropped. Index 2 is the year, index
                // 1 the month and index 0 the day. Fewer than three parts, non-numeric parts or an
                // impossible date throw into the catch.
                if (!string.IsNullOrEmpty(page.OnlineDate))
                {
                    var paramonline = page.OnlineDate.Split(".").ToList();
                    Page.PAG_OnlineDate = new DateTime(Int32.Parse(paramonline[2].Split(" ").FirstOrDefault()),
                        Int32.Parse(paramonline[1].Split(" ").FirstOrDefault()),
                        Int32.Parse(paramonline[0].Split(" ").FirstOrDefault()));
                }

                Page.PAG_OfflineDate = null;
                // OfflineDate uses the same day.month.year parsing as OnlineDate, and stays null
                // when empty.
                if (!string.IsNullOrEmpty(page.OfflineDate))
                {
                    var paramoffline = page.OfflineDate.Split(".").ToList();
                    Page.PAG_OfflineDate = new DateTime(Int32.Parse(paramoffline[2].Split(" ").FirstOrDefault()),
                        Int32.Parse(paramoffline[1].Split(" ").FirstOrDefault()),
                        Int32.Parse(paramoffline[0].Split(" ").FirstOrDefault()));
                }

                Page.PAG_Title = page.Title;
                Page.PAG_Slug = page.Slug;
                Page.PAG_Status = page.Status;
                Page.PAG_TypeID = page.TypeId;
                Page.PAG_CreateDate = DateTime.Now;
                Page.PAG_ParentID = page.ParentId;
                // New pages always start in publish status 0, the value the list endpoints filter
                // on by default.
                Page.PAG_PublishStatus = 0;
                Page.PAG_Lang = page.Lang;
                // Pages without a language default to "tr", matching the default of ListWithLang.
                if (string.IsNullOrEmpty(Page.PAG_Lang))
                {
                    Page.PAG_Lang = "tr";
                }
                Page.PAG_Metadescription = page.Description;
                Page.PAG_Metatag = page.MetaTag;
                Page.PAG_Metatitle = page.MetaTitle;
                Page.PAG_ExtraMetaTag = page.ExtraMetaTag;
                Page.PAG_CssClass = pageType.PGT_CssClass;
                Page.PAG_ShowInSearch = page.ShowInSearch;
                Page.PAG_Order = page.Order;
                // The save must run first, because the audit log, the language JSON, the
                // containers and the page components all use the PAG_ID it fills in.
                _PageService.Add(Page);
                string ip = GenericHelper.GetIPAddress(Request);
                _logService.AddLog(user.data.ToString(), "PAG_PAGE", "ADD", Page.PAG_ID, true, Enums.LogType.Page, ip, null, Page);

                // LanguageList is built from the new ID, so its JSON can only be written after the
                // first save. This is why the Update below follows.
                Page.PAG_Language = JsonConvert.SerializeObject(
                    new LanguageList(Page.PAG_ID).languages);

                var last = _PageService.Update(Page);
                var _container = new Dashboard.Backend.DAL.Entity.Container();
                // A new page normally has no containers yet, so this lookup mostly decides whether
                // the default container below is created.
                var containerResult = await _containerService.GetListByPageIdAsync(Page.PAG_ID);

                var containers = containerResult.Data;

                // A page without containers gets one root container with order 1, so the page-type
                // components below have somewhere to go.
                if (containers == null || !containers.Any())
                {
                    _container = _containerService
                        .Add(new Dashboard.Backend.DAL.Entity.Container
                        {
                            CON_PageID = Page.PAG_ID,
                            CON_CreateDate = DateTime.Now,
                            CON_Status = 1,
                            CON_ParentID = null,
                            CON_Name = "Default Container",
                            CON_Slug = "default-container",
                            CON_Order = 1
                        }).Data;
                }

                // _container starts as a fresh entity whose CON_ID is 0. It is appended only when
                // the Add above returned a saved container.
                if (_container.CON_ID != 0)
                {
                    containers.Add(_container);
                }

                // All component definitions are loaded once and searched in memory for each of the
                // three levels below.
                var components = _componentService.GetList(null).Data;
                if (!string.IsNullOrEmpty(pageType.PGT_Components))
                {
                    var pt = containers.FirstOrDefault();
                    // PGT_Components is a comma-separated list of component IDs. For example,
                    // "4,9" creates two top-level page components with orders 1 and 2, both in the
                    // first container.
                    var comp = pageType.PGT_Components.Split(',');
                    for (int i = 0; i < comp.Length; i++)
                    {
                        // A bad ID or an unknown component stops the loop early but still reports
                        // success with a partial-success message. The page and any components
                        // added so far stay saved.
                        if (!int.TryParse(comp[i], out var parsedComponentID))
                        {
                            response.success = true;
                            response.message = "Sayfa oluşturuldu. Fakat sayfa tipi bileşenleri eklenemedi";
                            _logger.LogError("ComponentID parse edilemedi. PageController/Add");
                            return response;
                        }
                        PageComponent PageComp = new PageComponent();
                        var component = components.FirstOrDefault(t => t.COM_ID == parsedComponentID);
                        if (component == null)
                        {
                            response.success = true;
                            response.message = "Sayfa oluşturuldu. Fakat sayfa tipi bileşenleri eklenemedi";
                            _logger.LogError("Component bulunamadı. PageController/Add");
                            return response;
                        }
                        PageComp.PCOM_PageID = Page.PAG_ID;
                        PageComp.PCOM_ComponentID = component.COM_ID;
                        PageComp.PCOM_CreateDate = DateTime.Now;
                        PageComp.PCOM_Status = 1;
                        PageComp.PCOM_Order = i + 1;
                        PageComp.PCOM_ContainerID = pt.CON_ID;
                        PageComp.PCOM_Name = component.COM_Name;
                        // PageComp is saved before its children are built, because the children
                        // use the PCOM_ID this save fills in as their parent and main ID.
                        _pageComponentService.Add(PageComp);
                        var types = _componentTypeService.GetList().Data;
                        // Children are the definitions whose COM_ParentID is this component. Each
                        // gets order 1, and its parent and main ID both point at the top-level
                        // entry.
                        var subComponents = components.Where(p => p.COM_ParentID == PageComp.PCOM_ComponentID)
                            .ToList();
                        foreach (var subComp in subComponents)
                        {
                            var PageSubComp = new PageComponent();
                            PageSubComp.PCOM_PageID = Page.PAG_ID;
                            PageSubComp.PCOM_ComponentID = subComp.COM_ID;
                            PageSubComp.PCOM_CreateDate = DateTime.Now;
                            PageSubComp.PCOM_Status = 1;
                            PageSubComp.PCOM_Order = 1;
                            PageSubComp.PCOM_ContainerID = pt.CON_ID;
                            PageSubComp.PCOM_ParentID = PageComp.PCOM_ID;
                            PageSubComp.PCOM_Name = subComp.COM_Name;
                            PageSubComp.PCOM_MainPcomID = PageComp.PCOM_ID;

                            _pageComponentService.Add(PageSubComp);
                            // Grandchildren are the definitions under the child, skipping those
                            // whose component type slug is "custom_data". They hang under the
                            // child but keep the top-level entry as their main ID. No deeper level
                            // is created.
                            var componentsgrand = components.Where(x => x.COM_ParentID == components.FirstOrDefault(g => g.COM_ID == PageSubComp.PCOM_ComponentID).COM_ID)
                                .Where(p => types.FirstOrDefault(type => type.CMT_ID == p.COM_TypeID).CMT_Slug != "custom_data").ToList();
                            foreach (var innerComp in componentsgrand)
                            {
                                var PageInnerComp = new PageComponent();
                                PageInnerComp.PCOM_PageID = Page.PAG_ID;
                                PageInnerComp.PCOM_ComponentID = innerComp.COM_ID;
                                PageInnerComp.PCOM_CreateDate = DateTime.Now;
                                PageInnerComp.PCOM_Status = 1;
                                PageInnerComp.PCOM_Order = 1;
                                PageInnerComp.PCOM_ParentID = PageSubComp.PCOM_ID;
                                PageInnerComp.PCOM_Name = innerComp.COM_Name;
                                PageInnerComp.PCOM_ContainerID = pt.CON_ID;
                                PageInnerComp.PCOM_MainPcomID = PageComp.PCOM_ID;
                                _pageComponentService.Add(PageInnerComp);
                            }
                        }
                    }
                }

                // The returned entity is the one from the Update that stored the language JSON.
                response.data = last.Data;
                response.success = true;
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Page/Add");
                response.message = "Bir hata oluştu";
                response.success = false;
                return response;
            }
        }

        /// <summary>True with no "Pages" claims; otherwise only for a parent in the claimed pages or below them (no parent, or 0, is refused).</summary>
        [NonAction]
        bool ParentInClaimedPages(int? parentId)
        {
            var allowedPage = this.HttpContext.User.Claims.Where(t => t.Type == "Pages").Select(s => s.Value).ToList();
            // && binds tighter than ||. The expression therefore reads: unrestricted, or (a
            // non-zero parent ID that the service finds within the claims).
            return allowedPage.Count == 0 || parentId != null && parentId != 0 && _PageService.UserLevelAllowedPageDetail((int)parentId, allowedPage) != null;
        }

        [HttpPost("edit")]
        public async Task<GenericResponse<Page>> Edit([FromBody] PageDto page)
        {
            var response = new GenericResponse<Page>();
            var user = await _authManager.GetUserIdFromTokenAsync(Request);
            if (user == null || !user.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }
            try
            {
                // The check is made on the requested parent, not on the page's current one. A
                // restricted caller can only save a page whose new parent lies within claimed
                // pages.
                if (!ParentInClaimedPages(page.ParentId))
                {
                    response.success = false;
                    response.message = "Sadece yetkiniz olan sayfalarda güncelleme yapabilirsiniz.";
                    return response;
                }

                // 0 from the client means root. It is turned into null here, so the sibling query
                // below can compare parents directly.
                page.ParentId = page.ParentId == 0 ? null : page.ParentId;
                var viewModel = new PageViewModel();
                // The ! operator only suppresses the nullable warning; it adds no runtime check.
                viewModel.Page = _PageService.GetById(page.Id, false, false)!.Data;
                var backup = viewModel.Page;
                // Sibling slug uniqueness, excluding the page being edited. Because ParentId 0 is
                // already null, root pages are compared against other root pages.
                var findCurrentPage = _PageService.GetListWithType<Page>(x => x.PAG_ParentID == page.ParentId && x.PAG_Slug == page.Slug && x.PAG_ID != page.Id, _page => new Page() { PAG_ID = _page.PAG_ID });
                if (findCurrentPage.Success && findCurrentPage.Data.Any())
                {
                    return new GenericResponse<Page>() { success = false, message = "Sayfa slug'ı aynı yerde kullanılmaktadır." };
                }
                viewModel.Page.PAG_Title = page.Title;
                // PAG_OldSlug keeps the slug the page had before its first rename. It is set once,
                // and later renames leave it as it is.
                if (viewModel.Page.PAG_Slug != page.Slug && viewModel.Page.PAG_OldSlug == null)
                {
                    viewModel.Page.PAG_OldSlug = viewModel.Page.PAG_Slug;
                }
                viewModel.Page.PAG_Slug = page.Slug;
                // Both dates are cleared first, so sending an empty date removes it. A non-empty
                // one uses the same day.month.year parsing as Add.
                viewModel.Page.PAG_OnlineDate = null;
                if (!string.IsNullOrEmpty(page.OnlineDate))
                {
                    var paramonline = page.OnlineDate.Split(".").ToList();
                    viewModel.Page.PAG_OnlineDate = new DateTime(Int32.Parse(paramonline[2].Split(" ").FirstOrDefault()),
                        Int32.Parse(paramonline[1].Split(" ").FirstOrDefault()),
                        Int32.Parse(paramonline[0].Split(" ").FirstOrDefault()));
                }
                viewModel.Page.PAG_OfflineDate = null;
                if (!string.IsNullOrEmpty(page.OfflineDate))
                {
                    var paramoffline = page.OfflineDate.Split(".").ToList();
                    viewModel.Page.PAG_OfflineDate = new DateTime(Int32.Parse(paramoffline[2].Split(" ").FirstOrDefault()),
                        Int32.Parse(paramoffline[1].Split(" ").FirstOrDefault()),
                        Int32.Parse(paramoffline[0].Split(" ").FirstOrDefault()));
                }
                viewModel.Page.PAG_Status = page.Status;
                viewModel.Page.PAG_TypeID = page.TypeId;
                // The parent changes only if it is not the page itself and, for a non-null parent,
                // the service does not find that parent within the page's own subtree (the page's
                // ID is passed as the only allowed entry). Otherwise the old parent is kept
                // silently while every other field is still saved.
                if (page.ParentId != page.Id && (page.ParentId == null || _PageService.UserLevelAllowedPageDetail((int)page.ParentId, new List<string> { page.Id.ToString() }) == null))
                {
                    viewModel.Page.PAG_ParentID = page.ParentId;
                }
                viewModel.Page.PAG_Metadescription = page.Description;
                viewModel.Page.PAG_Metatag = page.MetaTag;
                viewModel.Page.PAG_RedirectUrl = page.RedirectUrl;
                viewModel.Page.PAG_Metatitle = page.MetaTitle;
                viewModel.Page.PAG_Order = page.Order;
                // The client's Languages list replaces the stored JSON entirely. RecoverPage
                // relies on this by filling Languages before calling in.
                viewModel.Page.PAG_Language = JsonConvert.SerializeObject(page.Languages);
                viewModel.Page.PAG_Lang = page.Lang;
                viewModel.Page.PAG_ExtraMetaTag = page.ExtraMetaTag;
                viewModel.Page.PAG_ShowInSearch = page.ShowInSearch;
                viewModel.Page.PAG_ShowInSitemap = page.ShowInSitemap;
                viewModel.Page.PAG_CssClass = page.CssClass;
                // The version grows by one. A null version stays null, because null + 1 is null
                // and the ?? then yields null.
                viewModel.Page.PAG_Version = viewModel.Page.PAG_Version + 1 ?? null;
                viewModel.Page.PAG_ModifyDate = DateTime.Now;
                var last = _PageService.Update(viewModel.Page);
                string ip = GenericHelper.GetIPAddress(Request);
                // The audit entry records the user, the client IP and the before and after values
                // of the page.
                _logService.AddLog(user.data.ToString(), "PAG_PAGE", "EDIT", viewModel.Page.PAG_ID, true, Enums.LogType.Page, ip, backup, viewModel.Page);
                response.data = last.Data;
                response.success = last.Success;
                response.message = last.Success ? "Sayfa başarıyla güncellendi." : "Sayfa güncellenirken bir hata oluştu.";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Page/Edit");
                response.message = "Bir hata oluştu";
                response.success = false;
                return response;
            }

            return response;
        }
        [HttpGet("updateorder")]
        public async Task<GenericResponse<bool>> UpdateOrder(int pageId, int order)
        {
            var result = new GenericResponse<bool>();
            try
            {
                // A missing page returns the untouched result. A failed Update falls out of the if
                // and reaches the final return the same way.
                var getPage = _PageService.GetById(pageId, false,false);
                if (getPage.Success)
                {
                    getPage.Data.PAG_Order = order;
                    var serviceResult = _PageService.Update(getPage.Data);
                    if (serviceResult.Success)
                    {
                        result.success = true;
                        result.data = true;
                        return result;
                    }
                }
                else
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Page/UpdateOrder");
                result.message = "Bir hata oluştu";
                result.success = false;
                return result;
            }
            return result;
        }
        [HttpGet("move")]
        public async Task<GenericResponse<bool>> Move(int? pageID, int? parentID)
        {
            var response = new GenericResponse<bool>();
            try
            {
                // pageID is nullable but cast directly. A missing pageID throws
                // InvalidOperationException, which the catch turns into the generic error.
                var pageResult = _PageService.GetById((int)pageID!,false,false);
                if (pageResult == null || !pageResult.Success)
                {
                    response.success = false;
                    response.message = "Taşınması istenen sayfa bulunamadı!";
                    return response;
                }

                // Only a null parentID moves the page to the root. A parentID of 0 is looked up as
                // a page like any other ID.
                if (parentID != null)
                {
                    var parentPageResult = _PageService.GetById((int)parentID,false,false);
                    if (parentPageResult == null || !parentPageResult.Success)
                    {
                        response.success = false;
                        response.message = "Üst sayfası bulunamadı!";
                        return response;
                    }
                    if (parentID == pageID)
                    {
                        response.success = false;
                        response.message = "Kendi, kendinin üst sayfası olamaz!";
                        return response;
                    }
                    // Same subtree test as in Edit, with the moved page's ID as the only allowed
                    // entry. A hit means the new parent sits beneath the page, and the move would
                    // form a loop.
                    if (_PageService.UserLevelAllowedPageDetail((int)parentID, new List<string> { pageID.ToString() }) != null)
                    {
                        response.success = false;
                        response.message = "Kendi alt sayfası, üst sayfası olamaz!";
                        return response;
                    }
                    pageResult.Data.PAG_ParentID = parentID;
                }
                else
                {
                    pageResult.Data.PAG_ParentID = null;
                }
                // The Update result is not inspected, so success is reported once the checks pass.
                _PageService.Update(pageResult.Data);
                response.success = true;
                return response;
            }

            catch (Exception ex)
            {
                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(ex, "Error in Page/Move");
                return response;
            }
        }
        [HttpGet("copy")]
        public async Task<GenericResponse<string>> Copy(int pageID, int? parentID, string newTitle = "")
        {
            var response = new GenericResponse<string>();
            var state = false;
            try
            {
                var viewModel = new PageViewModel();
                // The source page is fetched through a projection of just the fields copied below.
                // An unknown ID gives an empty list and the not-found reply.
                var pageResult = _PageService.GetListWithType<Page>(t => t.PAG_ID == pageID, _page => new Page()
                {
                    PAG_ID = _page.PAG_ID,
                    PAG_Slug = _page.PAG_Slug,
                    PAG_Status = _page.PAG_Status,
                    PAG_Title = _page.PAG_Title,
                    PAG_TypeID = _page.PAG_TypeID,
                    PAG_Metadescription = _page.PAG_Metadescription,
                    PAG_Metatag = _page.PAG_Metatag,
                    PAG_Metatitle = _page.PAG_Metatitle,
                    PAG_Order = _page.PAG_Order,
                    PAG_OnlineDate = _page.PAG_OnlineDate,
                    PAG_OfflineDate = _page.PAG_OfflineDate,
                    PAG_ExtraMetaTag = _page.PAG_ExtraMetaTag,
                    PAG_CssClass = _page.PAG_CssClass,
                    PAG_Lang = _page.PAG_Lang,
                    PAG_Link = _page.PAG_Link,
                    PAG_PublishStatus = _page.PAG_PublishStatus
                });
                if (!pageResult.Success || !pageResult.Data.Any())
                {
                    response.success = false;
                    response.message = "Kopyalanacak Sayfa Bulunamadı!";
                    return response;
                }

                Page? parentRelation = null;
                // A parentID of 0 is treated like no parent, and the copy then keeps the source's
                // parent.
                if (parentID != null && parentID != 0)
                {
                    // The target parent must exist. Of its projected fields, only PAG_Lang is used
                    // below.
                    var parentResult = _PageService.GetListWithType<Page>(t => t.PAG_ID == parentID,
                        _page => new Page()
                        {
                            PAG_Slug = _page.PAG_Slug,
                            PAG_Status = _page.PAG_Status,
                            PAG_Title = _page.PAG_Title,
                            PAG_TypeID = _page.PAG_TypeID,
                            PAG_Metadescription = _page.PAG_Metadescription,
                            PAG_Metatag = _page.PAG_Metatag,
                            PAG_Metatitle = _page.PAG_Metatitle,
                            PAG_Order = _page.PAG_Order,
                            PAG_OnlineDate = _page.PAG_OnlineDate,
                            PAG_OfflineDate = _page.PAG_OfflineDate,
                            PAG_ExtraMetaTag = _page.PAG_ExtraMetaTag,
                            PAG_CssClass = _page.PAG_CssClass,
                            PAG_Lang = _page.PAG_Lang,
                            PAG_Link = _page.PAG_Link,
                            PAG_PublishStatus = _page.PAG_PublishStatus,
                            PAG_ID = _page.PAG_ID,
                            PAG_CreateDate = _page.PAG_CreateDate,
                            PAG_Language = _page.PAG_Language,
                            PAG_OldSlug = _page.PAG_OldSlug,
                            PAG_ParentID = _page.PAG_ParentID,
                            PAG_ShowInSearch = _page.PAG_ShowInSearch,
                            PAG_Version = _page.PAG_Version,
                            PAG_TypeName = _page.PAG_TypeName
                        });
                    if (!parentResult.Success || !parentResult.Data.Any())
                    {
                        response.success = false;
                        response.message = "Kopyalanacak Üst Sayfa Bulunamadı!";
                        return response;
                    }
                    else
                    {
                        parentRelation = parentResult.Data.FirstOrDefault();
                    }
                }

                Page res_page = pageResult.Data.FirstOrDefault();

                if (string.IsNullOrEmpty(newTitle))
                {
                    // An empty newTitle defaults to the source title plus "-Kopya". The slug is
                    // always regenerated from the title by GenerateSeoLink rather than copied, and
                    // no sibling uniqueness check is made for it.
                    newTitle = res_page.PAG_Title + "-Kopya";
                }
                Page newPage = new Page();
                newPage.PAG_CreateDate = DateTime.Now;
                newPage.PAG_ParentID = res_page.PAG_ParentID;
                if (parentID != null && parentID != 0)
                {
                    newPage.PAG_ParentID = parentID;
                }
                newPage.PAG_Title = newTitle;
                newPage.PAG_Slug = GenericHelper.GenerateSeoLink(newTitle);
                newPage.PAG_Status = res_page.PAG_Status;
                newPage.PAG_TypeID = res_page.PAG_TypeID;
                newPage.PAG_Metadescription = res_page.PAG_Metadescription;
                newPage.PAG_Metatag = res_page.PAG_Metatag;
                newPage.PAG_Metatitle = res_page.PAG_Metatitle;
                // The copy is ordered one after the source. A null order stays null.
                newPage.PAG_Order = res_page.PAG_Order + 1 ?? null;
                newPage.PAG_OnlineDate = res_page.PAG_OnlineDate;
                newPage.PAG_OfflineDate = res_page.PAG_OfflineDate;
                newPage.PAG_ExtraMetaTag = res_page.PAG_ExtraMetaTag;
                newPage.PAG_CssClass = res_page.PAG_CssClass;
                // A copy placed under a new parent takes that parent's language. Otherwise it
                // keeps the source's language.
                newPage.PAG_Lang = parentRelation != null ? parentRelation.PAG_Lang : res_page.PAG_Lang;
                newPage.PAG_Link = res_page.PAG_Link;
                newPage.PAG_PublishStatus = res_page.PAG_PublishStatus;
                // As in Add, the page is saved before its language JSON is built from the new ID,
                // and the Update stores that JSON.
                _PageService.Add(newPage);

                newPage.PAG_Language = JsonConvert.SerializeObject(new LanguageList(newPage.PAG_ID).languages);

                _PageService.Update(newPage);

                //copy container here
                var containerResult = await _containerService.GetListByPageIdAsync(res_page.PAG_ID);

                // Each container of the source page is copied along with its own parent ID. state
                // ends as the result of the last copy. When the source has no containers it stays
                // false, and the response then reports an error although the page itself was
                // created.
                if (containerResult.Data.Count() > 0)
                {
                    foreach (var container in containerResult.Data)
                    {
                        state = await ContainerRecursive(container, container.CON_ParentID, newPage.PAG_ID);
                    }
                }

                response.success = state;
                response.message = state ? Messages.Success : Messages.Error;
                return response;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Page/Copy");
                response.success = false;
                response.message = "Bir hata oluştu";
                return response;
            }
        }

        [HttpGet("delete")]
        public async Task<GenericResponse<bool>> Delete(int pageID, bool isHardDelete = false)
        {
            var response = new GenericResponse<bool>();
            var user = await _authManager.GetUserIdFromTokenAsync(Request);
            if (user == null || !user.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }
            try
            {
                // A missing page ends here. The permission check below needs the loaded page's
                // parent.
                var page = _PageService.GetById(pageID,false);
                if (!page.Success)
                {
                    response.success = false;
                    response.message = "Sayfa bulunamadı.";
                    return response;
                }
                var Page = page.Data;
                // Permission follows the page's current parent. A restricted caller can only
                // delete pages beneath claimed pages, never root pages.
                if (!ParentInClaimedPages(Page.PAG_ParentID))
                {
                    response.success = false;
                    response.message = "Sadece yetkiniz olan sayfalarda silme yapabilirsiniz.";
                    return response;
                }
                var lang = Page.PAG_Lang;
                // The default is a soft delete: status -1 marks the page as removed and leaves its
                // subpages and components in place. RecoverPage later sets status 1.
                if (!isHardDelete)
                {
                    Page.PAG_Status = -1;
                    var serviceResult = _PageService.Update(Page);
                    response.success = true;
                    response.data = true;
                    return response;
                }
                // Subpages are hard-deleted first, highest ID first, by calling this action again.
                // Each nested call repeats the token and claim checks, and its result is not
                // inspected.
                if (Page.PageSubList != null && Page.PageSubList.Count() > 0)
                {
                    var subpagelist = Page.PageSubList.OrderByDescending(x => x.PAG_ID).ToList();
                    while (subpagelist.Count() > 0)
                    {
                        var subpage = subpagelist.First().PAG_ID;
                        await Delete(subpage, true);
                        subpagelist.Remove(subpagelist.First());
                    }
                }
                var title = Page.PAG_Title;
                // Only top-level components are listed. componentSil removes each one's whole
                // subtree, deepest rows first, and the highest ID goes first.
                var pageComponents = _pageComponentService.GetList(x => x.PCOM_PageID == Page.PAG_ID && x.PCOM_ParentID == null).Data;
                if (pageComponents != null)
                {
                    var pcom = pageComponents.OrderByDescending(x => x.PCOM_ID).ToList();
                    foreach (var pageComponent in pcom)
                    {
                        componentSil(pageComponent.PCOM_ID);
                    }
                }

                // The page row is removed last, after its subpages and components.
                _PageService.Delete(Page);
                response.success = true;
                response.data = true;
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Page/Delete");
                response.success = false;
                response.message = "Bir hata oluştu";
                return response;
            }
        }

        [HttpGet("recoverpage")]
        public async Task<GenericResponse<bool>> RecoverPage(int pageID)
        {
            var response = new GenericResponse<bool>();
            var user = await _authManager.GetUserIdFromTokenAsync(Request);
            if (user == null || !user.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }
            try
            {
                var page = _PageService.GetById(pageID,false);
                if (!page.Success)
                {
                    response.success = false;
                    response.message = "Sayfa bulunamadı.";
                    return response;
                }
                var Page = page.Data;
                // Recovery reuses Edit: the stored page is mapped to a DTO, given status 1 and
                // sent through the full edit path. So the claim check, slug uniqueness, version
                // bump and audit log all apply.
                var map = _mapper.Map<Dashboard.Backend.DAL.Entity.Page, PageDto>(Page);
                // Languages must be filled from the stored JSON, because Edit re-serializes them
                // into PAG_Language and would otherwise replace them with the mapped value.
                map.Languages = JsonConvert.DeserializeObject<List<Language>>(Page.PAG_Language);
                var lang = Page.PAG_Lang;
                map.Status = 1;
                var edited = await Edit(map);
                response.success = edited.success;
                response.data = edited.success;
                response.message = edited.success ? null : edited.message;
                return response;
            }
            catch (Exception ex)
            {
                var ip = GenericHelper.GetIPAddress(Request);
                // On failure an audit entry is written with the IP in both the user and address
                // slots and the exception message as payload.
                _logService.AddLog(ip, "PAG_PAGE", "RECOVER PAGE", pageID, false, Enums.LogType.Page, ip, null, new { p = ex.Message });
                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(ex, "Error in Page/RecoverPage");
                return response;
            }



        }
        [HttpGet("getbyid")]
        public IActionResult GetById(int id)
        {
            var response = _PageService.GetById(id,false);
            // The mapping runs before the success check, so on failure it maps whatever Data the
            // service returned before BadRequest is sent.
            var data = _mapper.Map<Page, PageDto>(response.Data);
            if (response.Success) return Ok(data);
            return BadRequest(response.Message);
        }
        [NonAction]
        private System.Collections.Generic.List<Page> orderByParent(System.Collections.Generic.List<Page> items, int? parentid = null, int level = 0)
        {
            var result = new System.Collections.Generic.List<Page>();

            // Depth-first flattening: each page whose parent is parentid is followed at once by
            // its whole subtree. For example, roots A (children B, C) and D give A, B, C, D. Every
            // visited title is replaced by its full slug. Pages whose parent is missing from items
            // are never reached.
            foreach (var item in items.Where(t => t.PAG_ParentID == parentid))
            {
                var children = items.Where(t => t.PAG_ParentID == item.PAG_ID).ToList();
                // Both branches set the preview and title the same way. The children check only
                // decides whether to recurse.
                if (children.Any())
                {
                    item.Preview = _PageService.GetFullSlug(item);
                    item.PAG_Title = item.Preview;
                    result.Add(item);
                    result.AddRange(orderByParent(items, item.PAG_ID, level + 1));
                }
                else
                {
                    item.Preview = _PageService.GetFullSlug(item);
                    item.PAG_Title = item.Preview;
                    result.Add(item);
                }
            }

            return result;
        }
        [HttpDelete("clear-cache")]
        public async Task<CacheResponseModel> ClearPageCache(int pageId)
        {
            StringBuilder result = new StringBuilder();
            // BaseConfig:CacheClearUrl is a comma-separated list of cache hosts. Each host is
            // called in turn with the token and the page's own slug, not its full slug.
            string cacheClear = Configuration["BaseConfig:CacheClearUrl"];
            List<CacheResponseModel> responses = new List<CacheResponseModel>();
            List<string> urls = cacheClear.Split(",").ToList();
            CacheResponseModel response = new CacheResponseModel();
            var token = Configuration["BaseConfig:CacheToken"];
            // An unknown page returns a failure before any host is contacted.
            var page = _PageService.GetPageById(pageId);
            if(page == null)
            {
                response.Success = false;
                response.Message = "Sayfa bulunamadı";
                return response;
            }
            using (var client = new HttpClient())
            {
                for (int i = 0; urls.Count > i; i++)
                {
                    try
                    {
                        var httpResponse = await client.GetAsync($"{urls[i]}/cache/clear-page-cache?token={token}&url={page.PAG_Slug}");
                        var data = await httpResponse.Content.ReadAsStringAsync();
                        // response is replaced by each host's reply, so only the last host's
                        // outcome is returned. Success is forced to true whenever a body
                        // deserializes, whatever the HTTP status.
                        response = JsonConvert.DeserializeObject<CacheResponseModel>(data);
                        response.Success = true;
                    }
                    catch (Exception ex)
                    {
                        // A failing host is noted in result, and its error is written on the
                        // current response object. A later host's reply can still overwrite that
                        // message.
                        result.Append($"[{urls[i]}:{ex.Message}]");
                        response.Message = urls[i] + " Cache Clear Error: " + ex.Message;
                    }
                }
            }

            return response;
        }
        /// <summary>
        /// Collects the URL of the page into _pageList, prefixed with the literal "baseurl", and
        /// does the same for every descendant reached through subpages whose publish status is 1.
        /// The walk stops at any subpage with another status, so the whole branch beneath it is
        /// skipped.
        /// </summary>
        [NonAction]
        public void Recursive(int id)
        {
            string baseurl = "baseurl";
            var page = _PageService.GetById(id,false);
            _pageList.Add(baseurl + _PageService.GetFullSlug(page.Data));
            var list = page.Data.PageSubList.Where(t => t.PAG_PublishStatus == 1);
            foreach (var item in list)
            {
                Recursive(item.PAG_ID);
            }
        }
        /// <summary>
        /// Copies one container to the page containerPageId under parentId, then copies the
        /// container's root-level components and finally its child containers, each nested under
        /// the new copy. It returns false if any exception is thrown inside it.
        /// </summary>
        [NonAction]
        public async Task<bool> ContainerRecursive(Dashboard.Backend.DAL.Entity.Container container, int? parentId, int containerPageId)
        {
            try
            {
                var _container = new Dashboard.Backend.DAL.Entity.Container();
                _container.CON_ParentID = parentId;
                _container.CON_PageID = containerPageId;
                _container.CON_CreateDate = DateTime.Now;
                _container.CON_Order = container.CON_Order;
                _container.CON_Status = container.CON_Status;
                _container.CON_Slug = container.CON_Slug;
                _container.CON_Name = container.CON_Name;
                _container.CON_CSS = container.CON_CSS;

                // The copy is saved first, because the components and child containers below need
                // its CON_ID.
                _containerService.Add(_container);
                // Only root-level components of this container on the source page are fetched.
                // ComponentRecursive then copies their descendants.
                var componentResult = _pageComponentService.GetListWithType<PageComponent>(t => t.PCOM_PageID == container.CON_PageID
                && t.PCOM_ContainerID == container.CON_ID && t.PCOM_ParentID == null,
                pcom => new PageComponent()
                {
                    PCOM_ID = pcom.PCOM_ID,
                    PCOM_ParentID = pcom.PCOM_ParentID,
                    PCOM_PageID = pcom.PCOM_PageID,
                    PCOM_Status = pcom.PCOM_Status,
                    PCOM_ComponentID = pcom.PCOM_ComponentID,
                    PCOM_Name = pcom.PCOM_Name,
                    PCOM_Order = pcom.PCOM_Order,
                    PCOM_Properties = pcom.PCOM_Properties,
                    PCOM_ValueTag = pcom.PCOM_ValueTag,
                    PCOM_ValueInt = pcom.PCOM_ValueInt,
                    PCOM_ValueDate = pcom.PCOM_ValueDate,
                    PCOM_Value = pcom.PCOM_Value
                });

                var components = componentResult.Data;

                if (components.Count() > 0)
                {
                    foreach (var component in components)
                    {
                        // The parentId passed is the source's PCOM_ParentID, which the query
                        // guarantees is null. The copies therefore start as roots in the new
                        // container.
                        ComponentRecursive(component, component.PCOM_ParentID, containerPageId, _container.CON_ID);
                    }
                }
                // Child containers are found by parent ID alone and projected into new entities
                // before being copied.
                var children = _containerService.GetList(x => x.CON_ParentID == container.CON_ID).Select(_cont => new Dashboard.Backend.DAL.Entity.Container()
                {
                    CON_ID = _cont.CON_ID,
                    CON_ParentID = _cont.CON_ParentID == null ? null : _cont.CON_ParentID,
                    CON_PageID = _cont.CON_PageID,
                    CON_Status = _cont.CON_Status,
                    CON_Name = _cont.CON_Name,
                    CON_Order = _cont.CON_Order,
                    CON_Slug = _cont.CON_Slug,
                    CON_CSS = _cont.CON_CSS
                });
                if (children.Any())
                {
                    foreach (var child in children)
                    {
                        // Each child container is copied with the new container's ID as its
                        // parent, which rebuilds the nesting on the target page.
                        ContainerRecursive(child, _container.CON_ID, containerPageId);
                    }
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Copies one page component and, recursively, all its descendants to page pcomPageId
        /// inside containerID, with no depth limit. It returns false if an exception is thrown
        /// inside it.
        /// </summary>
        [NonAction]
        public bool ComponentRecursive(PageComponent component, int? parentId, int pcomPageId, int containerID)
        {
            try
            {
                var PageComp = new PageComponent();
                PageComp.PCOM_ParentID = parentId;
                PageComp.PCOM_PageID = pcomPageId;
                PageComp.PCOM_CreateDate = DateTime.Now;
                PageComp.PCOM_ComponentID = component.PCOM_ComponentID;
                PageComp.PCOM_Order = component.PCOM_Order ?? null;
                PageComp.PCOM_Status = component.PCOM_Status ?? null;
                PageComp.PCOM_Value = component.PCOM_Value;
                PageComp.PCOM_ValueDate = component.PCOM_ValueDate ?? null;
                PageComp.PCOM_ValueInt = component.PCOM_ValueInt ?? null;
                PageComp.PCOM_ValueTag = component.PCOM_ValueTag;
                PageComp.PCOM_Properties = component.PCOM_Properties;
                PageComp.PCOM_Name = component.PCOM_Name;
                PageComp.PCOM_ContainerID = containerID;
                // The copy is saved before its children are read, because they use its new PCOM_ID
                // as their parent.
                _pageComponentService.Add(PageComp);
                // Children are matched only by PCOM_ParentID equal to the source component's ID.
                // They are copied into the same target container as their parent.
                var components = _pageComponentService.GetListWithType<PageComponent>(x => x.PCOM_ParentID == component.PCOM_ID, _pcom => new PageComponent()
                {
                    PCOM_ID = _pcom.PCOM_ID,
                    PCOM_ParentID = _pcom.PCOM_ParentID == null ? null : _pcom.PCOM_ParentID,
                    PCOM_PageID = _pcom.PCOM_PageID,
                    PCOM_Status = _pcom.PCOM_Status == null ? null : _pcom.PCOM_Status,
                    PCOM_ComponentID = _pcom.PCOM_ComponentID,
                    PCOM_Name = _pcom.PCOM_Name,
                    PCOM_Order = _pcom.PCOM_Order == null ? null : _pcom.PCOM_Order,
                    PCOM_Properties = _pcom.PCOM_Properties,
                    PCOM_ValueTag = _pcom.PCOM_ValueTag,
                    PCOM_ValueInt = _pcom.PCOM_ValueInt == null ? null : _pcom.PCOM_ValueInt,
                    PCOM_ValueDate = _pcom.PCOM_ValueDate == null ? null : _pcom.PCOM_ValueDate,
                    PCOM_Value = _pcom.PCOM_Value
                });
                if (components.Success && components.Data.Any())
                {
                    foreach (var childComp in components.Data)
                    {
                        ComponentRecursive(childComp, PageComp.PCOM_ID, pcomPageId, containerID);
                    }
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes a page component after all its descendants, depth first, so no child row is left
        /// pointing at a removed parent. Only the ID and parent of each child are projected, since
        /// only the ID is needed to recurse.
        /// </summary>
        [NonAction]
        public void componentSil(int componentID)
        {
            var component = _pageComponentService.GetById(componentID).Data;
            component.subPcoms = _pageComponentService.GetListWithType<PageComponent>(t => t.PCOM_ParentID == component.PCOM_ID, t => new PageComponent()
            {
                PCOM_ID = t.PCOM_ID,
                PCOM_ParentID = t.PCOM_ParentID,
            }).Data;
            if (component.subPcoms != null)
            {
                foreach (var comp in component.subPcoms)
                {
                    componentSil(comp.PCOM_ID);
                }
            }
            _pageComponentService.Delete(component);
        }

        /// <summary>
        /// Copies a page into another publish state. With createPage true it inserts a new page
        /// with publishStatus under parentID. Otherwise it overwrites the existing page newPageID
        /// with the source's fields. Either way the source's page components are then copied to the
        /// target page.
        /// </summary>
        [NonAction]
        public void CreatePage(int pageid, int publishStatus, int? parentID = 0, bool createPage = true, int newPageID = 0)
        {
            // All pages and all page components are loaded once, and every lookup below searches
            // these lists in memory.
            var pages = _PageService.GetList(false, false).Data;
            var components = _pageComponentService.GetList(null).Data;

            var oldPage = pages.FirstOrDefault(x => x.PAG_ID == pageid);

            if (createPage)
            {
                var page = new Page();
                page.PAG_CreateDate = DateTime.Now;
                page.PAG_ParentID = parentID;
                page.PAG_Slug = oldPage.PAG_Slug;
                page.PAG_OldSlug = oldPage.PAG_OldSlug;
                page.PAG_Status = oldPage.PAG_Status;
                page.PAG_Title = oldPage.PAG_Title;
                page.PAG_TypeID = oldPage.PAG_TypeID;
                page.PAG_PublishStatus = publishStatus;
                page.PAG_Version = oldPage.PAG_Version;

                page.PAG_Metadescription = oldPage.PAG_Metadescription;
                page.PAG_Metatag = oldPage.PAG_Metatag;
                page.PAG_Metatitle = oldPage.PAG_Metatitle;
                page.PAG_Language = oldPage.PAG_Language;
                page.PAG_Lang = oldPage.PAG_Lang;
                page.PAG_CssClass = oldPage.PAG_CssClass;
                page.PAG_Order = oldPage.PAG_Order;
                _PageService.Add(page);
                // The target ID comes from the saved page, so the component copies below attach to
                // it.
                newPageID = page.PAG_ID;
                string ip = GenericHelper.GetIPAddress(Request);
                _logService.AddLog(ip, "PAG_PAGE", "PUBLISH EDIT", newPageID, true, Enums.LogType.Page, ip, null, page);
            }
            else
            {
                var relPage = pages.FirstOrDefault(x => x.PAG_ID == newPageID);
                // When the slugs differ, the single PAG_OldSlug moves to the side with the higher
                // publish status, and the other side's is cleared. On a tie it goes to the target.
                // For example, a source with status 0 copied into status 1 hands its old slug to
                // the target page.
                if (relPage.PAG_Slug != oldPage.PAG_Slug)
                {
                    if (oldPage.PAG_PublishStatus > publishStatus)
                    {
                        oldPage.PAG_OldSlug = relPage.PAG_OldSlug;
                        relPage.PAG_OldSlug = null;
                    }
                    else
                    {
                        relPage.PAG_OldSlug = oldPage.PAG_OldSlug;
                        oldPage.PAG_OldSlug = null;
                    }
                }
                relPage.PAG_Slug = oldPage.PAG_Slug;
                relPage.PAG_Status = oldPage.PAG_Status;
                relPage.PAG_Title = oldPage.PAG_Title;
                relPage.PAG_TypeID = oldPage.PAG_TypeID;
                relPage.PAG_PublishStatus = publishStatus;
                relPage.PAG_Version = oldPage.PAG_Version;
                relPage.PAG_Metadescription = oldPage.PAG_Metadescription;
                relPage.PAG_Metatag = oldPage.PAG_Metatag;
                relPage.PAG_Metatitle = oldPage.PAG_Metatitle;
                relPage.PAG_Language = oldPage.PAG_Language;
                relPage.PAG_CssClass = oldPage.PAG_CssClass;
                relPage.PAG_Lang = oldPage.PAG_Lang;
                relPage.PAG_Order = oldPage.PAG_Order;

                _PageService.Update(relPage);
            }

            // The component tree is copied four levels deep: roots, children, grandchildren and
            // great-grandchildren. Each copy is saved before its own children, so they can take
            // its new PCOM_ID as parent. Deeper rows are not copied, and no container ID is set on
            // any copy.
            var subcomponents = components.Where(x => x.PCOM_PageID == oldPage.PAG_ID && x.PCOM_ParentID == null);
            foreach (var component in subcomponents)
            {
                var PageComp = new PageComponent();
                PageComp.PCOM_ParentID = null;
                PageComp.PCOM_PageID = newPageID;
                PageComp.PCOM_CreateDate = DateTime.Now;
                PageComp.PCOM_ComponentID = component.PCOM_ComponentID;
                PageComp.PCOM_Order = component.PCOM_Order;
                PageComp.PCOM_Status = component.PCOM_Status;
                PageComp.PCOM_Value = component.PCOM_Value;
                PageComp.PCOM_ValueDate = component.PCOM_ValueDate;
                PageComp.PCOM_ValueInt = component.PCOM_ValueInt;
                PageComp.PCOM_ValueTag = component.PCOM_ValueTag;
                PageComp.PCOM_Name = component.PCOM_Name;
                _pageComponentService.Add(PageComp);
                var subchilds = components.Where(x => x.PCOM_ParentID == component.PCOM_ID);
                if (subchilds.Count() > 0)
                {
                    foreach (var child in subchilds)
                    {
                        var PageSubComp = new PageComponent();
                        PageSubComp.PCOM_PageID = newPageID;
                        PageSubComp.PCOM_ParentID = PageComp.PCOM_ID;
                        PageSubComp.PCOM_CreateDate = DateTime.Now;
                        PageSubComp.PCOM_ComponentID = child.PCOM_ComponentID;
                        PageSubComp.PCOM_Order = child.PCOM_Order;
                        PageSubComp.PCOM_Status = child.PCOM_Status;
                        PageSubComp.PCOM_Value = child.PCOM_Value;
                        PageSubComp.PCOM_ValueDate = child.PCOM_ValueDate;
                        PageSubComp.PCOM_ValueInt = child.PCOM_ValueInt;
                        PageSubComp.PCOM_ValueTag = child.PCOM_ValueTag;
                        PageSubComp.PCOM_Name = child.PCOM_Name;
                        _pageComponentService.Add(PageSubComp);
                        var subsubchilds = components.Where(x => x.PCOM_ParentID == child.PCOM_ID);
                        if (subsubchilds.Count() > 0)
                        {
                            foreach (var subchild in subsubchilds)
                            {
                                var PageSubSubComp = new PageComponent();
                                PageSubSubComp.PCOM_PageID = newPageID;
                                PageSubSubComp.PCOM_ParentID = PageSubComp.PCOM_ID;
                                PageSubSubComp.PCOM_CreateDate = DateTime.Now;
                                PageSubSubComp.PCOM_ComponentID = subchild.PCOM_ComponentID;
                                PageSubSubComp.PCOM_Order = subchild.PCOM_Order;
                                PageSubSubComp.PCOM_Status = subchild.PCOM_Status;
                                PageSubSubComp.PCOM_Value = subchild.PCOM_Value;
                                PageSubSubComp.PCOM_ValueDate = subchild.PCOM_ValueDate;
                                PageSubSubComp.PCOM_ValueInt = subchild.PCOM_ValueInt;
                                PageSubSubComp.PCOM_ValueTag = subchild.PCOM_ValueTag;
                                PageSubSubComp.PCOM_Name = subchild.PCOM_Name;
                                _pageComponentService.Add(PageSubSubComp);
                                var grandchilds = components.Where(x => x.PCOM_ParentID == subchild.PCOM_ID);
                                foreach (var grandchild in grandchilds)
                                {
                                    // This deepest level copies the values but not PCOM_Name.
                                    var PageGrandComp = new PageComponent();
                                    PageGrandComp.PCOM_PageID = newPageID;
                                    PageGrandComp.PCOM_ParentID = PageSubSubComp.PCOM_ID;
                                    PageGrandComp.PCOM_CreateDate = DateTime.Now;
                                    PageGrandComp.PCOM_ComponentID = grandchild.PCOM_ComponentID;
                                    PageGrandComp.PCOM_Order = grandchild.PCOM_Order;
                                    PageGrandComp.PCOM_Status = grandchild.PCOM_Status;
                                    PageGrandComp.PCOM_Value = grandchild.PCOM_Value;
                                    PageGrandComp.PCOM_ValueDate = grandchild.PCOM_ValueDate;
                                    PageGrandComp.PCOM_ValueInt = grandchild.PCOM_ValueInt;
                                    PageGrandComp.PCOM_ValueTag = grandchild.PCOM_ValueTag;
                                    _pageComponentService.Add(PageGrandComp);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps only the pages the service accepts against the caller's "Pages" claims, with one
        /// service call per page. A caller without such claims gets the same list back unchanged.
        /// </summary>
        [NonAction]
        public System.Collections.Generic.List<Page> GetAllowedPages(System.Collections.Generic.List<Page> list)
        {
            var allowedPage = this.HttpContext.User.Claims.Where(t => t.Type == "Pages").Select(s => s.Value).ToList();
            if (allowedPage.Count > 0)
            {
                System.Collections.Generic.List<Page> tempList = new System.Collections.Generic.List<Page>();
                foreach (var page in list)
                {
                    Page? parentControl = _PageService.UserLevelAllowedPageDetail(page.PAG_ID, allowedPage);
                    if (parentControl != null)
                    {
                        tempList.Add(page);
                    }
                }
                list = tempList;
            }
            return list;
        }
    }
}
