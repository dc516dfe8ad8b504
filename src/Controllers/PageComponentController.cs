/*
 * Serves HTTP endpoints that add, create from a component template, delete, reorder, edit, rename
 * and list page components, which are per-page copies of reusable components placed in containers
 * and nested through a parent id. Each endpoint that writes first resolves the caller from the
 * request token. It then reads and writes rows through the page component service, and recursive
 * helpers walk the trees: componentEkle adds a node and its sub-components, componentSil deletes a
 * subtree and componentGuncelle updates one. Responses are built by the nested PageComponentModel,
 * whose constructor turns a row's typed value into text and builds its children through
 * getChildComponent, which calls that constructor again. Both read the request's services from the
 * AsyncLocal statics, so the controller constructor must run before any model is built. Every
 * write removes the page's container list entry from the memory cache so the next reader reloads
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Enums;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using AutoMapper;
using Dashboard.Backend.BLL.Interfaces.Repositories;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using System.Text.Json.Serialization;
using Dashboard.Backend.BLL.Helpers;
using Dashboard.Backend.BLL.DTO.Response;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Dashboard.Backend.Controllers
{
    [Route("[controller]/")]
    [ApiController]
    public partial class PageComponentController : ControllerBase
    {
        // The nested models and getChildComponent read these four, so they stay static, but each
        // request's async flow keeps the ones its own constructor set.
        static readonly AsyncLocal<IPageService> _pageServiceOfRequest = new AsyncLocal<IPageService>();
        /// <summary>
        /// Read by the page branch of the model constructor to fill item_list, and by Add, List and
        /// componentGuncelle.
        /// </summary>
        static IPageService _PageService { get => _pageServiceOfRequest.Value; set => _pageServiceOfRequest.Value = value; }
        static readonly AsyncLocal<IPageComponentService> _pageComponentServiceOfRequest = new AsyncLocal<IPageComponentService>();
        static IPageComponentService _pageComponentService { get => _pageComponentServiceOfRequest.Value; set => _pageComponentServiceOfRequest.Value = value; }
        IComponentService _componentService;

        public IWebHostEnvironment _webHostEnvironment;
        IUserService _userService;
        /// <summary>
        /// Holds container lists under the key containerlist_{pageId}; this controller only removes
        /// those entries after a write, so the next reader rebuilds them.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        private readonly IContainerService _containerService;
        private readonly IPageTypeService _pageTypeService;
        static readonly AsyncLocal<IComponentRepository> _componentRepositoryOfRequest = new AsyncLocal<IComponentRepository>();
        /// <summary>
        /// Read by the model constructor and getChildComponent to load component details when a row
        /// arrives without PComponent, and to resolve ref_comp children.
        /// </summary>
        static IComponentRepository _componentRepository { get => _componentRepositoryOfRequest.Value; set => _componentRepositoryOfRequest.Value = value; }
        static readonly AsyncLocal<IComponentTypeRepository> _componentTypeRepositoryOfRequest = new AsyncLocal<IComponentTypeRepository>();
        /// <summary>
        /// Used with the component repository to attach the ComponentType, whose CMT_Slug decides
        /// how a row's value is read and written.
        /// </summary>
        static IComponentTypeRepository _componentTypeRepository { get => _componentTypeRepositoryOfRequest.Value; set => _componentTypeRepositoryOfRequest.Value = value; }
        /// <summary>
        /// Each writing endpoint resolves the caller's user id from the request token through this
        /// and returns an Unauthorized message when the result is null or not successful; logs use
        /// that id, not the userid query value.
        /// </summary>
        private readonly IAuthManager _authManager;
        private readonly ILogger<PageComponentController> _logger;
        ILogService _logService;
        /// <summary>
        /// Its showerror key decides error handling in the endpoints: when it equals the text true,
        /// a catch block rethrows; otherwise it logs and returns a failure response.
        /// </summary>
        IConfiguration Configuration;

        public PageComponentController(
            IWebHostEnvironment webHostEnvironment,
            IHttpContextAccessor httpcontextService,
            IComponentTypeService componentTypeService,
            IComponentService componentService,
            IPageComponentService pageComponentService,
            IPageTypeService PageTypeService,
            IMapper mapper,
            IPageService PageService, IConfiguration configuration, ILogService logService,IUserService userService, IMemoryCache memoryCache, IContainerService containerService, IPageTypeService pageTypeService,
            IComponentRepository componentRepository,
            IComponentTypeRepository componentTypeRepository,
            IAuthManager authManager,
            ILogger<PageComponentController> logger)
        {
            Configuration = configuration;
            _PageService = PageService;
            _pageComponentService = pageComponentService;
            _componentService = componentService;
            _webHostEnvironment = webHostEnvironment;
            _logService = logService;
            _userService = userService;
            _memoryCache = memoryCache;
            _containerService = containerService;
            _pageTypeService = pageTypeService;
            _componentRepository = componentRepository;
            _componentTypeRepository = componentTypeRepository;
            _authManager = authManager;
            _logger = logger;
        }

        /// <summary>
        /// Envelope returned inside ListForReferances; only data is filled there, so status and
        /// message keep their defaults.
        /// </summary>
        public class ReferansItemResponse
        {
            public bool status { get; set; }
            public string message { get; set; }
            public List<ReferansItem> data { get; set; }
        }

        /// <summary>
        /// One top-level page component offered as a reference target: pcomid is PCOM_ID as text
        /// and name is the page title and component name joined as Title : Name.
        /// </summary>
        public class ReferansItem
        {
            public string pcomid { get; set; }
            public string name { get; set; }

            public int pageID { get; set; }
        }

        /// <summary>
        /// Used by Dummy to carry a one-element model list and by updateorder as its whole
        /// response, where status and message report the result.
        /// </summary>
        public class PageComponentResponse
        {
            public bool status { get; set; }
            public string message { get; set; }
            public List<PageComponentModel> data { get; set; }
        }
        /// <summary>
        /// Wraps a single model; Create fills its data, while Add replaces the whole initial
        /// instance with a PageComponentModel.
        /// </summary>
        public class PageComponentAddResponse
        {
            public bool status { get; set; }
            public string message { get; set; }
            public PageComponentModel data { get; set; }
        }
        /// <summary>
        /// Request body for Add and the recursive input of componentEkle, which builds one per
        /// sub-component. Value carries every kind of value as text and componentEkle parses it by
        /// TypeSlug into the text, int or date column.
        /// </summary>
        public class PageComponentAddModel {
            [JsonPropertyName("id")]
            public int Id { get; set; } 

            [JsonPropertyName("pageID")]
            public int PageID { get; set; }    

            [JsonPropertyName("componentID")]
            public int ComponentID { get; set; }

            [JsonPropertyName("order")]
            public int Order { get; set; }    
            [JsonPropertyName("porder")]
            public int POrder { get; set; }    

            [JsonPropertyName("name")]
            public string Name { get; set; }  

            [JsonPropertyName("status")]
            public string Status { get; set; }

            [JsonPropertyName("componentstatus")]
            public string ComponentStatus { get; set; }

            /// <summary>
            /// Add turns 0 into null so the row is stored at top level; componentEkle also uses it
            /// to find the parent's main pcom id.
            /// </summary>
            [JsonPropertyName("parentID")]
            public int? ParentID { get; set; } 

            [JsonPropertyName("typeSlug")]
            public string TypeSlug { get; set; }

            [JsonPropertyName("componentName")]
            public string ComponentName { get; set; } 

            [JsonPropertyName("showInList")]
            public bool ShowInList { get; set; }

            /// <summary>
            /// 0 means no container was given; Add then takes the page's first container when one
            /// exists.
            /// </summary>
            [JsonPropertyName("containerId")]
            public int ContainerId { get; set; }    

            /// <summary>
            /// Text of the value: for number it must be an integer string and for date the
            /// yyyy-MM-dd form, or componentEkle throws while parsing.
            /// </summary>
            [JsonPropertyName("value")]
            public string Value { get; set; }    

            [JsonPropertyName("valueint")]
            public int? ValueInt { get; set; }    

            [JsonPropertyName("valuedate")]
            public DateTime? ValueDate { get; set; }

            [JsonPropertyName("valuetag")]
            public string ValueTag { get; set; }   

            [JsonPropertyName("item_list")]
            public List<JsonElement> ItemList { get; set; } 

            [JsonPropertyName("properties")]
            public ComponentProperties Properties { get; set; }

            /// <summary>
            /// Optional values for sub-components; componentEkle matches them by ComponentID and
            /// copies only Value, ValueDate, ValueInt and ValueTag.
            /// </summary>
            [JsonPropertyName("childComponents")]
            public List<PageComponentAddModel> ChildComponents { get; set; }
        }

        /// <summary>
        /// Typed shape of a properties object the client may send with an add; componentEkle reads
        /// the component's stored COM_Properties instead.
        /// </summary>
        public class ComponentProperties
        {
            [JsonPropertyName("description")]
            public string Description { get; set; }  
            
            [JsonPropertyName("image")]
            public string Image { get; set; }    
            
            [JsonPropertyName("required")]
            public bool Required { get; set; }   

            [JsonPropertyName("maxlength")]
            public int? MaxLength { get; set; }

            [JsonPropertyName("filetypes")]
            public string FileTypes { get; set; }  

            [JsonPropertyName("items")]
            public JsonElement? Items { get; set; }

            [JsonPropertyName("imageSize")]
            public string ImageSize { get; set; } 
            
            [JsonPropertyName("pagetype")]
            public string PageType { get; set; }
        }

        public partial class PageComponentModel
        {
            public int id { get; set; }
            public int pageID { get; set; }
            public int componentID { get; set; }

            /// <summary>
            /// order and porder both start equal to PCOM_Order; componentGuncelle saves porder,
            /// while Order and updateorder read order.
            /// </summary>
            public int order { get; set; }
            public int porder { get; set; }
            public string name { get; set; }
            public IFormFile File { get; set; }


            /// <summary>
            /// PCOM_Status as text; componentGuncelle turns it back with int.Parse, so an edit body
            /// must send a numeric string.
            /// </summary>
            public string status { get; set; }

            /// <summary>
            /// Status of the underlying component, or empty when it could not be read.
            /// </summary>
            public string componentstatus { get; set; }
            public int? parentID { get; set; }
            public PropertyModelV2 properties { get; set; }

            public string typeSlug { get; set; }
            public string componentName { get; set; }
            public bool showInList { get; set; }


            /// <summary>
            /// The one text value shown to clients whatever the type; the constructor picks its
            /// source column from typeSlug.
            /// </summary>
            public string value { get; set; }
            public int? valueint { get; set; }
            public DateTime? valuedate { get; set; }
            public string valuetag { get; set; }

            /// <summary>
            /// 0 when the row has no container id.
            /// </summary>
            public int containerId { get; set; } = 0;

            /// <summary>
            /// Choice list, filled only for the page and checklist types.
            /// </summary>
            public List<item_listmodel> item_list { get; set; } = new List<item_listmodel>();
            public List<PageComponentModel> childComponents { get; set; } = new List<PageComponentModel>();
            
            /// <summary>
            /// Maps a PageComponent row to the response model and builds its children recursively.
            /// When both optional services are passed they replace the AsyncLocal ones for the rest
            /// of this async flow. Mapping sits inside catch-all blocks, so a failure part way
            /// keeps the fields set so far and leaves the rest at their defaults; only the detail
            /// loading before the try can throw to the caller.
            /// </summary>
            public PageComponentModel(PageComponent component, bool showpassives, IPageComponentService pageComponentService = null, IComponentRepository componentRepository = null)
            {
                if (pageComponentService != null && componentRepository != null)
                {
                    _pageComponentService = pageComponentService;
                    _componentRepository = componentRepository;
                }

                // A row loaded without its component is completed from the repositories so that
                // the slug, properties, name and show-in-list flag below can be read.
                if (component.PComponent == null)
                {
                    var comDetail = _componentRepository.GetDetail(component.PCOM_ComponentID);
                    var comType = _componentTypeRepository.Get(x => x.CMT_ID == comDetail.COM_TypeID);
                    var comDetail2 = _componentRepository.GetDetail(component.PCOM_ComponentID);
                    component.PComponent = new Dashboard.Backend.DAL.Entity.Component { 
                        properties = comDetail.properties, Status = comDetail.Status, usecount = comDetail.usecount,
                        ComponentType = comType, TypeName = comType.CMT_Name, COM_CreateDate = comDetail.COM_CreateDate,
                        COM_ID = comDetail.COM_ID, COM_Name = comDetail.COM_Name, COM_Order = comDetail.COM_Order,
                        COM_ParentID = comDetail.COM_ParentID, COM_Properties = comDetail.COM_Properties,
                        COM_ShowInList = comDetail.COM_ShowInList, COM_Slug = comDetail.COM_Slug, COM_Status = comDetail.COM_Status,
                        COM_TypeID = comDetail.COM_TypeID
                    };
                }

                try
                {
                    // Defaults set before mapping and kept if a later step throws. valuedate and
                    // valueint keep these values in every case, since the mapping below fills only
                    // value and valuetag.
                    value = "";
                    valuetag = "";
                    valuedate = DateTime.Now;
                    valueint = 0;
                    id = component.PCOM_ID;
                    pageID = component.PCOM_PageID;
                    componentID = component.PCOM_ComponentID;
                    // PCOM_Order.Value throws on a null order, which ends mapping here with only
                    // id, pageID and componentID set.
                    order = component.PCOM_Order.Value;
                    porder = component.PCOM_Order.Value;


                    name = component.PCOM_Name;
                    status = component.PCOM_Status.ToString();
                    parentID = component.PCOM_ParentID;
                    containerId = component.PCOM_ContainerID.HasValue ? component.PCOM_ContainerID.Value : 0;

                    try
                    {
                        componentstatus = component.PComponent.COM_Status.ToString();

                    }
                    catch (Exception ex)
                    {
                        componentstatus = "";
                    }

                    // COM_ShowInList.Value throws when null; the outer catch then leaves
                    // properties, typeSlug, children and value unset.
                    showInList = component.PComponent.COM_ShowInList.Value;
                    // PropertyModelV2 parses the COM_Properties JSON; malformed JSON also ends
                    // mapping at this point.
                    properties = new PropertyModelV2(component.PComponent.COM_Properties);
                    typeSlug = component.PComponent.ComponentType.CMT_Slug;
                    // Children come from getChildComponent, which builds each through this
                    // constructor, and are sorted by order ascending.
                    childComponents = getChildComponent(component, showpassives, pageComponentService).OrderBy(t => t.order).ToList();
                    componentName = component.PComponent.COM_Name;

                    // With a text value the slug picks the source: image and file also take the
                    // tag, number, page_ref_comp and program use the int column, date is formatted
                    // yyyy-MM-dd, and any other type, dropdown included, keeps the text.
                    if (component.PCOM_Value != null)
                    {
                        if(typeSlug == "dropdown")
                        {
                            value = component.PCOM_Value;
                        }

                        if (typeSlug == "image" || typeSlug == "file")
                        {
                            value = component.PCOM_Value;
                            valuetag = component.PCOM_ValueTag;
                        }
                        else if (typeSlug == "number" || typeSlug == "page_ref_comp" || typeSlug == "program")
                        {
                            // Example: a number row with PCOM_ValueInt 42 gives value "42"; a null
                            // int gives an empty string even though the text column is set.
                            value = component.PCOM_ValueInt.HasValue ? component.PCOM_ValueInt.Value.ToString() : "";
                        }
                        else if (typeSlug == "date")
                        {
                            value = component.PCOM_ValueDate.HasValue ? component.PCOM_ValueDate.Value.ToString("yyyy-MM-dd") : "";
                        }
                        else
                        {
                            value = component.PCOM_Value;
                        }
                    }
                    else
                    {
                        // Without text, the typed columns are tried in the order date, int, tag,
                        // so the last non-null one wins; a row with both a date and an int shows
                        // the int.
                        if (component.PCOM_ValueDate != null) { value = component.PCOM_ValueDate.Value.ToString("yyyy-MM-dd"); }
                        if (component.PCOM_ValueInt != null) { value = component.PCOM_ValueInt.Value.ToString(); }
                        if (component.PCOM_ValueTag != null) { value = component.PCOM_ValueTag.ToString(); }
                    }

                    try
                    {
                        // A page type lists active pages (PAG_Status above 0) as id and title
                        // pairs, limited to the type id in properties.pagetype when it is set. Any
                        // failure is swallowed by the catch around it, leaving item_list as the
                        // list created just before.
                        if (typeSlug == "page")
                        {
                            item_list = new List<item_listmodel>();
                            if (string.IsNullOrEmpty(properties.pagetype))
                            {
                                var items = _PageService.GetListWithType<Page>(t => t.PAG_Status > 0, t => new Page { PAG_ID = t.PAG_ID, PAG_Title = t.PAG_Title }).Data;
                                if (items != null)
                                {
                                    foreach (var item in items)
                                    {
                                        item_list.Add(new item_listmodel { id = item.PAG_ID.ToString(), name = item.PAG_Title });
                                    }
                                }
                            }
                            else
                            {
                                var items = _PageService.GetListWithType<Page>(t => t.PAG_Status > 0 && t.PAG_TypeID == int.Parse(properties.pagetype), t => new Page { PAG_ID = t.PAG_ID, PAG_Title = t.PAG_Title }).Data;

                                if (items != null)
                                {
                                    foreach (var item in items)
                                    {
                                        item_list.Add(new item_listmodel { id = item.PAG_ID.ToString(), name = item.PAG_Title });
                                    }
                                }
                            }
                        }

                        // Checklist items come from properties.items as comma-separated id|name
                        // pairs: "1|Red,2|Blue" gives (1, Red) and (2, Blue), and an entry without
                        // a bar uses its whole text as both id and name. A null items string
                        // throws and yields one empty item instead.
                        if (typeSlug == "checklist")
                        {
                            item_list = new List<item_listmodel>();
                            try
                            {
                                var items = properties.items.Split(',');
                                foreach (var item in items)
                                {
                                    item_list.Add(new item_listmodel { id = item.Split('|').FirstOrDefault() , name = item.Split('|').LastOrDefault() });
                                }
                            }
                            catch (Exception)
                            {
                                item_list.Add(new item_listmodel { id = "", name = "" });
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch
                {

                }
            }

            /// <summary>
            /// Lets request bodies in Order, updateorder, Edit and EditName bind to this type
            /// without a database row.
            /// </summary>
            public PageComponentModel()
            {
            }
        }
        public class Disctrict { public string id { get; set; } public string name { get; set; } }


        /// <summary>
        /// Flat view of a component's COM_Properties JSON, read with Newtonsoft; maxlength is text
        /// here, while ComponentProperties types it as an int.
        /// </summary>
        public class PropertyModelV2
        {
            public string description { get; set; }
            public string image { get; set; }

            public bool required { get; set; }
            public string maxlength { get; set; }
            public string filetypes { get; set; }
            public string items { get; set; }

            public string imageSize { get; set; }
            public string pagetype { get; set; }


            /// <summary>
            /// Copies the parsed fields onto this instance; null or empty text leaves every field
            /// at its default (required false, the rest null), and malformed JSON rethrows the
            /// parser's exception to the caller.
            /// </summary>
            public PropertyModelV2(string _value)
            {
                if (!string.IsNullOrEmpty(_value))
                {
                    try
                    {
                        var parsed = JsonConvert.DeserializeObject<PropertyModelV2>(_value);
                        description = parsed.description;
                        required = parsed.required;
                        image = parsed.image;
                        maxlength = parsed.maxlength;
                        filetypes = parsed.filetypes;
                        items = parsed.items;
                        imageSize = parsed.imageSize;
                        pagetype = parsed.pagetype;
                    }
                    catch (Exception e) { throw e; }
                }
            }

            public PropertyModelV2()
            {
            }
        }
        /// <summary>
        /// One choice in item_list, with id and name as text.
        /// </summary>
        public class item_listmodel { public string id { get; set; } public string name { get; set; } }

        /// <summary>
        /// Adds a page component from a JSON body, with one level of sub-components, and returns
        /// the stored row as a model. A null body returns at once, before the token check, with
        /// only data set.
        /// </summary>
        [Route("add")]
        [HttpPost]
        public async Task<GenericResponse<object>> Add([FromBody] PageComponentAddModel _component, int userid)
        {
            var response = new GenericResponse<object>();
            response.data = new PageComponentAddResponse();
            if (_component == null)
                return response;
            var page = _PageService.GetById(_component.PageID);

            var sessionUserId = await _authManager.GetUserIdFromTokenAsync(Request);
            if (sessionUserId == null || !sessionUserId.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }



            string requestIpAddress = GenericHelper.GetIPAddress(Request);
            string userId = sessionUserId.data.ToString();
            try
            {
                // A parent id of 0 counts as none, so the new row is stored at top level.
                _component.ParentID = _component.ParentID == 0 ? null : _component.ParentID;

                // Without a container id, the first container returned for the page is used; if
                // the page has none, the id stays 0 and is stored as 0.
                if (_component.ContainerId == 0)
                {
                    var allContainers = await _containerService.GetListByPageIdAsync(_component.PageID);
                    if (allContainers.Data is not null && allContainers.Data.Count > 0)
                    {
                        _component.ContainerId = allContainers.Data[0].CON_ID;
                    }
                }
                // isMain true makes componentEkle look up the parent's main pcom id; the userid
                // query value is passed on, not the token's user.
                var addedComponent = componentEkle(_component, userid, true, null);
                response.success = true;
                // Removing the page's cached container list makes the next read include the new
                // row.
                _memoryCache.Remove($"containerlist_{_component.PageID}");
                // Built from the row componentEkle read back after the insert, with passive
                // children included.
                response.data = new PageComponentModel(addedComponent, true);
                _logService.AddLog(userId,"PCOM_PAGE_COMPONENT","ADD", null,true,Enums.LogType.Pcom,requestIpAddress,null,_component);
            }
            catch (Exception ex)
            {
                // With showerror true the exception is rethrown; otherwise the failure is logged
                // with the request body and a generic message is returned.
                if (Configuration.GetSection("showerror").Get<string>() == "true")
                {
                    throw ex;
                }
                _logService.AddLog(userId,"PCOM_PAGE_COMPONENT","ADD", null,false,Enums.LogType.Pcom,requestIpAddress,null,_component);


                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(ex, "Error in PageComponent/Add");
                return response;
            }

            return response;
        }

        /// <summary>
        /// Creates a top-level page component in a container from the component whose slug is
        /// given, plus one child row per sub-component of that component, and returns the new row
        /// as a model.
        /// </summary>
        [HttpGet("create")]
        public async Task<GenericResponse<PageComponentAddResponse>> Create(int containerId, int pageId, string componentSlug, int userid)
        {
            var response = new GenericResponse<PageComponentAddResponse>();
            response.data = new PageComponentAddResponse();
            var sessionUserId = await _authManager.GetUserIdFromTokenAsync(Request);
            if (sessionUserId == null || !sessionUserId.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }
            var requestIp = GenericHelper.GetIPAddress(Request);
            var sessionUserIdStr = sessionUserId.data.ToString();
            try
            {
                //1. gerekli verileri getir
                var containerData = await _containerService.Get(x => x.CON_ID == containerId && x.CON_PageID == pageId);
                // Only a null result object counts as not found here; container below is taken
                // from its Data.
                if (containerData is null)
                {
                    response.success = false;
                    response.message = "Container not found";
                    return response;
                }

                var container = containerData.Data;
                // Every page component is loaded and filtered in memory to count the page's
                // top-level rows.
                var components = _pageComponentService.GetList().Data;
                var newComponent = _componentService.GetByPredicate(p => p.COM_Slug == componentSlug).Data;
                // Top-level rows of the whole page are counted, not only those of this container:
                // with three of them the new row gets order 4.
                var mainPcoms = components.Where(p => p.PCOM_PageID == container.CON_PageID && p.PCOM_ParentID == null);

                //2. yeni sayfa componentini oluştur
                var newMainComponent = new PageComponent()
                {
                    PCOM_PageID = pageId,
                    PCOM_ComponentID = newComponent.COM_ID,
                    PCOM_CreateDate = DateTime.Now,
                    PCOM_Status = 1,
                    PCOM_Name = newComponent.COM_Name,
                    PCOM_Order = mainPcoms.Count() + 1,
                    PCOM_ContainerID = containerId
                };

                // The children below read newMainComponent.PCOM_ID after this call for their
                // parent and main pcom id, so they depend on the add having set the new id on this
                // object.
                _pageComponentService.Add(newMainComponent);

                //3. oluşturulan sayfa componentini hareketlendir
                var subcomponents = _componentService.GetList(x => x.COM_ParentID == newComponent.COM_ID).Data;
                foreach (var subcomponent in subcomponents)
                {
                    var subpagecomp = new PageComponent()
                    {
                        PCOM_PageID = container.CON_PageID,
                        PCOM_ComponentID = subcomponent.COM_ID,
                        PCOM_ParentID = newMainComponent.PCOM_ID,
                        PCOM_CreateDate = DateTime.Now,
                        PCOM_Status = 1,
                        PCOM_Name = subcomponent.COM_Name,
                        PCOM_Order = 1,
                        PCOM_ContainerID = containerId,
                        PCOM_MainPcomID = newMainComponent.PCOM_ID
                    };

                    // A child's order is 1 unless its template child has an order set.
                    if (subcomponent.COM_Order is not null)
                        subpagecomp.PCOM_Order = subcomponent.COM_Order.Value;

                    _pageComponentService.Add(subpagecomp);
                }
                _memoryCache.Remove($"containerlist_{pageId}");
                response.success = true;
                // The model reads newMainComponent as held in memory, and getChildComponent adds
                // children only when its subPcoms is non-null.
                response.data.data = new PageComponentModel(newMainComponent, true);
                _logService.AddLog(sessionUserIdStr, "PCOM_PAGE_COMPONENT", "CREATE", newMainComponent.PCOM_ID, true, 
                    Enums.LogType.Pcom, requestIp, null, null);
            }
            catch (Exception e)
            {
                if (Configuration.GetSection("showerror").Get<string>() == "true")
                {
                    throw e;
                }
                // The failure log carries the exception message, which the success log does not
                // need.
                _logService.AddLog(sessionUserIdStr, "PCOM_PAGE_COMPONENT", "CREATE", null, false, 
                    Enums.LogType.Pcom, requestIp, new { message = e.Message}, null);

                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(e, "Error in PageComponent/Create");
            }
            return response;
        }

        /// <summary>
        /// Deletes a page component and its whole subtree, logging a model of the row taken before
        /// deletion.
        /// </summary>
        [HttpGet("delete")]
        public async Task<GenericResponse<object>> Delete(int containerId,int pageComponentID, int userid)
        {
            var response = new GenericResponse<object>();
            var sessionUserId = await _authManager.GetUserIdFromTokenAsync(Request);
            if (sessionUserId == null || !sessionUserId.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }
            string requestIpAddress = GenericHelper.GetIPAddress(Request);
            string userId = sessionUserId.data.ToString();
            try
            {
                // A missing row returns a not-found message without logging or touching the cache.
                var component = _pageComponentService.GetByPredicate(x => x.PCOM_ID == pageComponentID).Data;
                if (component == null)
                {
                    response.success = false;
                    response.message = "Bileşen bulunamadı";
                    return response;
                }

                // Built before deletion so the log keeps the row's content and its active
                // children.
                var com = new PageComponentModel(component,false);

                componentSil(component);

                _logService.AddLog(userId,"PCOM_PAGE_COMPONENT","DELETE", pageComponentID,true,Enums.LogType.Pcom,requestIpAddress,null,com);
                // The deleted row object still holds PCOM_PageID, so it can name the cache entry
                // to remove.
                _memoryCache.Remove($"containerlist_{component.PCOM_PageID}");
                response.message = "Bileşen başarıyla silindi";
                response.success = true;
            }
            catch (Exception ex)
            {
                if (Configuration.GetSection("showerror").Get<string>() == "true")
                {
                    throw ex;
                }
                _logService.AddLog(userId,"PCOM_PAGE_COMPONENT","DELETE", pageComponentID,false,Enums.LogType.Pcom,requestIpAddress,null,null);

                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(ex, "Error in PageComponent/Delete");
            }

            return response;
        }

        /// <summary>
        /// Deletes depth first: it loads the direct children as projections holding only id and
        /// parent id, recurses into each, then deletes this node, so every descendant is removed
        /// before its parent.
        /// </summary>
        [NonAction]
        public void componentSil(PageComponent component)
        {
            component.subPcoms = _pageComponentService.GetListWithType<PageComponent>(x=>x.PCOM_ParentID == component.PCOM_ID,t=>new PageComponent() { 
                PCOM_ID = t.PCOM_ID, PCOM_ParentID = t.PCOM_ParentID
            }).Data;

            if (component.subPcoms != null)
            {
                foreach (var item in component.subPcoms)
                {
                    componentSil(item);
                }
            }

            _pageComponentService.Delete(component);
        }

        /// <summary>
        /// Reorders components from a posted list whose position gives the new order. Each entry is
        /// matched by id and container id; a top-level row gets its index plus one and a nested row
        /// keeps the order sent. Example: [A, B] with both top-level stores A as 1 and B as 2.
        /// </summary>
        [HttpPost("order")]
        public async Task<GenericResponse<PageComponentResponse>> Order([FromBody] List<PageComponentModel> components, int userid)
        {
            var response = new GenericResponse<PageComponentResponse>();
            var sessionUserId = await _authManager.GetUserIdFromTokenAsync(Request);
            if (sessionUserId == null || !sessionUserId.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }
            var requestIp = GenericHelper.GetIPAddress(Request);
            var sessionUserIdStr = sessionUserId.data.ToString();


            // All rows are loaded before the try, so a failure while loading them is not caught by
            // this method.
            var allPageComponents = _pageComponentService.GetList().Data;
            int pageId = 0;

            try
            {
                for (int i = 0; i < components.Count; i++)
                {
                    // Only the last entry's page id is kept, so only that page's cache entry is
                    // cleared.
                    pageId = components[i].pageID;

                    // With no match this is null and the next line throws into the catch; rows
                    // updated earlier in the loop stay updated.
                    var pageComponent = allPageComponents.FirstOrDefault(x => x.PCOM_ID == components[i].id && x.PCOM_ContainerID == components[i].containerId);
                    if (pageComponent.PCOM_ParentID is null)
                    {
                        pageComponent.PCOM_Order = i + 1; //order değeri 1 den başlar
                    }
                    else
                    {
                        pageComponent.PCOM_Order = components[i].order;
                    }

                    _pageComponentService.Update(pageComponent);
                }

                _logService.AddLog(sessionUserIdStr, "PCOM_PAGE_COMPONENT", "ORDER",null,true,Enums.LogType.Pcom,requestIp,null,null);

                response.success = true;
                _memoryCache.Remove($"containerlist_{pageId}");
            }
            catch (Exception ex)
            {
                if (Configuration.GetSection("showerror").Get<string>() == "true")
                {
                    throw ex;
                }

                _logService.AddLog(sessionUserIdStr,"PCOM_PAGE_COMPONENT","ORDER",null,false,Enums.LogType.Pcom,requestIp,null,null);

                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(ex, "Error in PageComponent/Order");
            }

            return response;

        }

        /// <summary>
        /// Moves one child within its parent: siblings at or after the target order, except the
        /// moved one, are renumbered from order plus one upward, then the moved one gets the target
        /// order. Example: X1, Y2, Z3 with Z moved to 2 ends as X1, Z2, Y3; moving X to 3 gives Y2,
        /// X3, Z4, so gaps can remain.
        /// </summary>
        [HttpPost("updateorder")]
        public async Task<PageComponentResponse> updateorder([FromBody] PageComponentModel component)
        {
            PageComponentResponse pageComponentResponse = new PageComponentResponse();
            var sessionUserId = await _authManager.GetUserIdFromTokenAsync(Request);
            if (sessionUserId == null || !sessionUserId.success)
            {
                pageComponentResponse.status = false;
                pageComponentResponse.message = "Unauthorized";
                return pageComponentResponse;
            }

            try
            {
                int pageId = 0;
                // Relies on the parent row found by parentID carrying its subPcoms; a null
                // parentID or unknown parent throws into the catch, which returns the exception
                // message.
                var components = _pageComponentService.GetList().Data
                                    .FirstOrDefault(x => x.PCOM_ID == component.parentID).subPcoms
                                    .OrderBy(t => t.PCOM_Order)
                                    .ToList();
                var filtredComponents = components.Where(t => t.PCOM_ID != component.id && t.PCOM_Order >= component.order).ToList();

                // Renumbering starts one past the target so the moved row can take the target
                // order alone.
                int update = component.order + 1;
                foreach (var comp in filtredComponents)
                {
                    pageId = comp.PCOM_PageID;
                    comp.PCOM_Order = update;
                    update++;

                    _pageComponentService.Update(comp);
                }

                var current = components.FirstOrDefault(t =>  t.PCOM_ID == component.id);
                current.PCOM_Order = component.order;
                pageId = current.PCOM_PageID;
                _pageComponentService.Update(current);

                pageComponentResponse.status = true;
                _memoryCache.Remove($"containerlist_{pageId}");
            }
            catch (Exception e)
            {
                pageComponentResponse.status = false;
                pageComponentResponse.message = e.Message;
            }

            return pageComponentResponse;
        }

        /// <summary>
        /// Inserts one page component and, when createSubs is true, one child per active
        /// sub-component of its component, then reads the stored row back and returns it. Children
        /// are added with createSubs false, so only one level below the added node is created.
        /// </summary>
        [NonAction]
        public PageComponent componentEkle(PageComponentAddModel ekle, int userid, bool isMain, int? _mainPcom, 
            bool createSubs = true)
        {
            if (isMain)
            {
                // For a main add the main pcom id is copied from the parent row; with no parent,
                // or a parent without one, it stays null. Children receive the value passed down.
                _mainPcom = _pageComponentService.GetByPredicate(t => t.PCOM_ID == ekle.ParentID).Data?.PCOM_MainPcomID;
            }

            // int.Parse on Status throws for null or non-numeric text before any row is written.
            var component = new PageComponent()
            {
                PCOM_Status = int.Parse(ekle.Status),
                PCOM_Order = ekle.Order,
                PCOM_Name = ekle.Name,
                PCOM_ComponentID = ekle.ComponentID,
                PCOM_CreateDate = DateTime.Now,
                PCOM_PageID = ekle.PageID,
                PCOM_ParentID = ekle.ParentID,
                PCOM_ContainerID = ekle.ContainerId,
                PCOM_MainPcomID = _mainPcom
            };
            // The stored component is needed only for its COM_Properties in the image and file
            // branch.
            var comp = _componentService.GetByPredicate(t => t.COM_ID == ekle.ComponentID).Data;

            if (ekle.TypeSlug == "image" || ekle.TypeSlug == "file")
            {
                // A non-empty value is stored as given in either branch below; an empty or null
                // one is stored as an empty string.
                if (!string.IsNullOrEmpty(ekle.Value))
                {
                    var fileExtension = "." + ekle.Value.Split('.').Last();
                    var bodyPath = ekle.Value.Substring(0,(ekle.Value.Length - fileExtension.Length));
                    var properties = JsonConvert.DeserializeObject<PropertyModelV2>(comp.COM_Properties);
                    if (properties != null && properties.imageSize != null && properties.imageSize != "" && properties.imageSize.Contains(","))
                    {
                        string[] size = properties.imageSize.Split(',');
                        int witdh = 0;
                        int.TryParse(size.FirstOrDefault().ToString(), out witdh);
                        int height = 0;
                        int.TryParse(size.LastOrDefault().ToString(), out height);

                        component.PCOM_Value = ekle.Value;
                    }
                    else
                    {
                        component.PCOM_Value = ekle.Value;
                    }
                    
                }
                else
                {
                    component.PCOM_Value = "";
                }
                // The tag is stored even when the value is empty.
                component.PCOM_ValueTag = ekle.ValueTag;
            }
            else if (ekle.TypeSlug == "number")
            {
                // Example: "15" stores 15, an empty value stores null, and "1.5" throws a
                // FormatException.
                component.PCOM_ValueInt = string.IsNullOrEmpty(ekle.Value) ? null : int.Parse(ekle.Value);
            }
            else if (ekle.TypeSlug == "date")
            {
                // Only the exact yyyy-MM-dd form parses with the invariant culture; an empty value
                // stores null and any other form throws.
                component.PCOM_ValueDate = string.IsNullOrEmpty(ekle.Value) ? null : DateTime.ParseExact(ekle.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            else
            {
                component.PCOM_Value = ekle.Value;
            }

            // The result's Data supplies the new row's id, page and container for the children
            // below.
            var added = _pageComponentService.Add(component);


            // Only active sub-components (COM_Status above 0) are copied, and only when the query
            // succeeded.
            var subcomponents = _componentService.GetList(t => t.COM_ParentID == component.PCOM_ComponentID && t.COM_Status > 0);
            if (createSubs && subcomponents.Success)
            {
                for (int i = 0, l = subcomponents.Data.Count; i < l; i++)
                {
                    var _subitem = subcomponents.Data[i];

                    // Client values are matched by component id; without a match the child is
                    // created with null values.
                    var current = ekle.ChildComponents?.FirstOrDefault(t => t.ComponentID == _subitem.COM_ID);
                    // COM_Order.Value and COM_Status.Value throw when the sub-component lacks an
                    // order or status, and PCOM_ContainerID.Value throws when the parent was
                    // stored without a container.
                    var subItem = new PageComponentAddModel() {
                        Name = _subitem.COM_Name, 
                        Order = _subitem.COM_Order.Value,
                        TypeSlug = _subitem.ComponentType?.CMT_Slug,
                        ComponentID = _subitem.COM_ID,
                        PageID = added.Data.PCOM_PageID,
                        ParentID = added.Data.PCOM_ID,
                        ContainerId = added.Data.PCOM_ContainerID.Value,
                        Status = _subitem.COM_Status.Value.ToString(),
                        Value = current?.Value,
                        ValueDate = current?.ValueDate,
                        ValueInt = current?.ValueInt,
                        ValueTag = current?.ValueTag,
                    };

                    // createSubs false stops the recursion after this level, and the main pcom id
                    // passes through unchanged.
                    componentEkle(subItem, userid,false, _mainPcom, false);
                }
            }

            // The row is read back by id so callers get it in the form the service loads it.
            var result = _pageComponentService.GetByPredicate(x => x.PCOM_ID == component.PCOM_ID);
            component = result.Data;
            return component;
        }

        /// <summary>
        /// For every page component that uses the original component, except the reference row
        /// itself, calls Create to add a component built from referansCompSlug in the same page and
        /// container, and returns the page ids visited, repeating a page once per matching row. No
        /// token check is made here; each Create call does its own.
        /// </summary>
        [HttpGet("ConvertComponentToReferance")]
        public async Task<object> ConvertComponentToReferance(int orginalCompID, string referansCompSlug, int referansPcomId)
        {
            List<int> pageslist = new List<int>();
            var orginalComps = _pageComponentService.GetList(t => t.PCOM_ComponentID == orginalCompID && t.PCOM_ID!= referansPcomId);

            var referansPcoms = _pageComponentService.GetById(referansPcomId); //Update Edilecek Pcom

            if (referansPcoms is null || !referansPcoms.Success)
            {
                return new { success = false, message = "Referans Pcom Bulunamadı!" };
            }

            var referansPcom = referansPcoms.Data;

            foreach (var item in orginalComps.Data)
            {

                pageslist.Add(item.PCOM_PageID);
                referansPcom.PCOM_PageID = item.PCOM_PageID;

                // The cast throws when a matching row has no container id, which ends the loop
                // with the rows handled so far already created.
                var compCreate = await Create((int)item.PCOM_ContainerID, item.PCOM_PageID, referansCompSlug, 1);
            }

            return pageslist;
        }

        /// <summary>
        /// Updates a page component and its child tree from the posted model through
        /// componentGuncelle; success entries are logged there, and only failures are logged here.
        /// </summary>
        [HttpPost("edit")]
        public async Task<GenericResponse<PageComponentResponse>> Edit([FromBody]PageComponentModel _component, int userid)
        {
            var response = new GenericResponse<PageComponentResponse>();
            
            var sessionUserId = await _authManager.GetUserIdFromTokenAsync(Request);
            if (sessionUserId == null || !sessionUserId.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }
            string requestIpAddress = GenericHelper.GetIPAddress(Request);
            string userId = sessionUserId.data.ToString();

            try
            {
                componentGuncelle(_component, userId, requestIpAddress);
                _memoryCache.Remove($"containerlist_{_component.pageID}");
                response.success = true;
            }
            catch (Exception ex)
            {
                if (Configuration.GetSection("showerror").Get<string>() == "true")
                {
                    throw ex;
                }
                _logService.AddLog(userId,"PCOM_PAGE_COMPONENT","EDIT", _component.id,false,Enums.LogType.Pcom,requestIpAddress,new { ex.Message},null);


                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(ex, "Error in PageComponent/Edit");
            }

            return response;

        }

        /// <summary>
        /// Copies status, order, name, container and the typed value onto the stored row, logs when
        /// a value column changed, recurses into child models other than custom_data ones,
        /// refreshes the page's modify date and saves the row last. Each child is therefore saved
        /// before its parent.
        /// </summary>
        [NonAction]
        public void componentGuncelle(PageComponentModel guncel, string userId, string requestIp)
        {
            var  guncelDb = _pageComponentService.GetById(guncel.id).Data;

            // A deep copy through JSON keeps the values as they were before the edit, since
            // guncelDb itself is changed below.
            var previosData = JsonConvert.DeserializeObject<PageComponent>(JsonConvert.SerializeObject(guncelDb));
            

            guncelDb.PCOM_Status = int.Parse(guncel.status);
            // A porder of 0 is stored as 1.
            guncelDb.PCOM_Order = guncel.porder != 0 ? guncel.porder : 1;
            guncelDb.PCOM_Name = guncel.name;


            guncelDb.PCOM_ContainerID = guncel.containerId;

            guncelDb.PCOM_ContainerID = guncel.containerId;

            // The type decides the column: image and file keep text and tag, number, page_ref_comp
            // and program go to the int column, date is parsed as yyyy-MM-dd and other types keep
            // text. Columns the type does not use keep their stored values.
            if (guncel.typeSlug == "image" || guncel.typeSlug == "file")
            {
                if (!string.IsNullOrEmpty(guncel.value))
                    guncelDb.PCOM_Value = guncel.value;
                else guncelDb.PCOM_Value = "";
                    
                guncelDb.PCOM_ValueTag = guncel.valuetag;

            }
            else if (guncel.typeSlug == "number" || guncel.typeSlug == "page_ref_comp" || guncel.typeSlug == "program")
            {
                guncelDb.PCOM_ValueInt = string.IsNullOrEmpty(guncel.value) ? null : int.Parse(guncel.value);
            }
            else if (guncel.typeSlug == "date")
            {
                guncelDb.PCOM_ValueDate = string.IsNullOrEmpty(guncel.value) ? null : DateTime.ParseExact(guncel.value, "yyyy-MM-dd", CultureInfo.InvariantCulture);

            }
            else
            {
                guncelDb.PCOM_Value = guncel.value;
            }

            // Only columns that had a value before are compared: an int going from 5 to 7 is
            // logged, but null to 7, or a first text value, is not.
            bool pcomChanged = guncelDb != null && guncel != null;
            bool _changeValChange = pcomChanged && previosData.PCOM_Value != null && !previosData.PCOM_Value.Equals(guncelDb.PCOM_Value);
            bool _changeValDChange = pcomChanged && previosData.PCOM_ValueDate != null && !previosData.PCOM_ValueDate.Value.Equals(guncelDb.PCOM_ValueDate);
            bool _changeValIChange = pcomChanged && previosData.PCOM_ValueInt != null && !previosData.PCOM_ValueInt.Value.Equals(guncelDb.PCOM_ValueInt);
            bool _changeValTChange = pcomChanged && previosData.PCOM_ValueTag != null && !previosData.PCOM_ValueTag.Equals(guncelDb.PCOM_ValueTag);

            if (pcomChanged && (_changeValChange || _changeValDChange || _changeValIChange || _changeValTChange))
            {
                var oldata = previosData;
                // The logged new state is built from the updated row before it is saved, so its
                // children are read as currently stored.
                var odata = new PageComponentModel(guncelDb, false);

                _logService.AddLog(userId,"PCOM_PAGE_COMPONENT", "EDIT", guncel.id,true,Enums.LogType.Pcom, requestIp,oldata,odata);
            }




            if (guncel != null && guncel.childComponents != null && guncel.childComponents.Any())
            {
                // custom_data children are skipped and keep their stored values.
                foreach (var item in guncel.childComponents.Where(x => x.typeSlug != "custom_data").ToList())
                {
                    componentGuncelle(item, userId, requestIp);
                }
            }
            // The page's modify date is refreshed once per node, so editing a tree updates it
            // several times.
            var page = _PageService.GetById(guncelDb.PCOM_PageID);
            if(page.Success)
            {
                var updatePage = page.Data;
                updatePage.PAG_ModifyDate = DateTime.Now;
                _PageService.Update(updatePage);
            }
            _pageComponentService.Update(guncelDb);
        }



        /// <summary>
        /// Renames a page component to the posted componentName, not name, logging the copy taken
        /// before the change and a model built after it.
        /// </summary>
        [HttpPost("editname")]
        public async Task<GenericResponse<PageComponentResponse>> EditName([FromBody] PageComponentModel component, int userid)
        {
            var response = new GenericResponse<PageComponentResponse>();
            var sessionUserId = await _authManager.GetUserIdFromTokenAsync(Request);
            if (sessionUserId == null || !sessionUserId.success)
            {
                response.success = false;
                response.message = "Unauthorized";
                return response;
            }
            string requestIpAddress = GenericHelper.GetIPAddress(Request);
            string userId = sessionUserId.data.ToString();
            try
            {
                // An unknown id leaves this null and the next line throws into the catch, which
                // logs a failed rename.
                var pageComponent = _pageComponentService.GetById(component.id).Data;
                var oldata = JsonConvert.DeserializeObject<PageComponent>(JsonConvert.SerializeObject(pageComponent));
                pageComponent.PCOM_Name = component.componentName;
                _pageComponentService.Update(pageComponent);


                var odata = new PageComponentModel(pageComponent, false);
                _logService.AddLog(userId, "PCOM_PAGE_COMPONENT", "EDIT-NAME", component.id, true, Enums.LogType.Pcom, requestIpAddress, oldata,odata);
                response.success = true;
                _memoryCache.Remove($"containerlist_{component.pageID}");
            }
            catch (Exception ex)
            {
                if (Configuration.GetSection("showerror").Get<string>() == "true")
                {
                    throw ex;
                }
                _logService.AddLog(userId, "PCOM_PAGE_COMPONENT", "EDIT-NAME", component.id, false, Enums.LogType.Pcom, requestIpAddress, null, null);
                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(ex, "Error in PageComponent/EditName");
            }

            return response;
        }

        /// <summary>
        /// Returns a page's top-level components ordered by PCOM_Order, each with its child tree;
        /// top-level rows are returned whatever their status, and showpassives also keeps children
        /// whose status is not 1. No token check is made.
        /// </summary>
        [HttpGet("list")]
        public GenericResponse<List<PageComponentModel>> List(int pageID, bool showpassives = false)
        {
            var response = new GenericResponse<List<PageComponentModel>>();

            try
            {
                var pagedata = _PageService.GetById(pageID);
                var page = pagedata.Data;
                // An unknown page leaves page null and throws here into the outer catch, which
                // returns the exception message.
                var components = _pageComponentService.GetList(x => x.PCOM_PageID == page.PAG_ID && x.PCOM_ParentID == null).Data.OrderBy(x=>x.PCOM_Order).ToList();

                response.data = new List<PageComponentModel>();
                foreach (var comp in components)
                {
                    try
                    {
                        // A row whose model constructor throws is skipped, so one broken row does
                        // not fail the list.
                        response.data.Add(new PageComponentModel(comp,showpassives));
                    }
                    catch (Exception e)
                    {
                    }
                }

                response.success = true;
            }
            catch (Exception ex)
            {
                if (Configuration.GetSection("showerror").Get<string>() == "true")
                {
                    throw ex;
                }

                response.success = false;
                response.message = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Lists every top-level page component across all pages as reference options, projected in
        /// the query to id text, page title with name, and page id.
        /// </summary>
        [HttpGet("listforreferances")]
        public GenericResponse<ReferansItemResponse> ListForReferances()
        {
            var response = new GenericResponse<ReferansItemResponse>();
            response.data = new ReferansItemResponse();

            try
            {
                response.data.data = _pageComponentService.GetListWithType<ReferansItem>(x => x.PCOM_ParentID == null, t => new ReferansItem()
                {
                    pcomid = t.PCOM_ID.ToString(),
                     name = t.Page.PAG_Title + " : " + t.PCOM_Name,
                      pageID = t.PCOM_PageID
                }).Data;

                response.success = true;
            }
            catch (Exception ex)
            {
                if (Configuration.GetSection("showerror").Get<string>() == "true")
                {
                    throw ex;
                }

                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(ex, "Error in PageComponent/ListForReferances");
            }

            return response;
        }

        /// <summary>
        /// Builds a preview model: loads the component's direct sub-components with their own
        /// children, takes the first one whose COM_TypeID is 12 and maps it through
        /// PageComponentModel; without such a sub-component it returns with success false and no
        /// message.
        /// </summary>
        [HttpGet("dummy")]
        public GenericResponse<PageComponentResponse> Dummy(int componentID)
        {
            var response = new GenericResponse<PageComponentResponse>();
            response.data = new PageComponentResponse();

            try
            {
                //component idyi verilmeli böylece o componenti oluşturalım


                var component = _componentService.GetById(componentID).Data;

                // A componentID that is not found leaves component null and throws here into the
                // catch.
                var components = _componentService.GetList(x => x.COM_ParentID == component.COM_ID).Data;

                component.Pcom = _pageComponentService.GetByPcomComponentId(component.COM_ID).Data;
                if (component.Pcom != null)
                {
                    component.Pcom.PCOM_ID = component.Pcom.PCOM_ID;
                    component.Pcom.PCOM_PageID = component.Pcom.PCOM_PageID;
                }
                components.ForEach(t =>
                {
                    // One query per sub-component loads its direct children.
                    t.SubComponents = _componentService.GetList(x => x.COM_ParentID == t.COM_ID).Data;
                });
                var comp = components.FirstOrDefault(p => p.COM_TypeID == 12);
                if (comp is null)
                {
                    response.success = false;
                    return response;
                }
                var componentModel = new PageComponentModel(comp,true);
                response.data.data = new List<PageComponentModel>();
                response.data.data.Add(componentModel);

                response.success = true;
                response.data.status = true;
            }
            catch (Exception ex)
            {
                if (Configuration.GetSection("showerror").Get<string>() == "true")
                {
                    throw ex;
                }

                response.success = false;
                response.message = "Bir hata oluştu";
                _logger.LogError(ex, "Error in PageComponent/Dummy");
            }

            return response;
        }

        /// <summary>
        /// Loads the direct children of a page component and maps each through PageComponentModel,
        /// which calls back here, so the whole tree is built depth first. The query runs only when
        /// subPcoms is non-null; a row whose subPcoms is null gets no children even if children are
        /// stored.
        /// </summary>
        private static List<PageComponentModel> getChildComponent(PageComponent _component, bool showpassives = false, IPageComponentService pageComponentService = null, IComponentRepository componentRepository = null)
        {            
            var resultList = new List<PageComponentModel>();

            if (_component.subPcoms != null)
            {
                // Passing both services replaces the AsyncLocal ones for the rest of this flow, as
                // in the model constructor.
                if (pageComponentService != null && componentRepository != null)
                {
                    _pageComponentService = pageComponentService;
                    _componentRepository = componentRepository;
                }

                // Completes a missing PComponent on the parent in the same way the model
                // constructor does.
                if (_component.PComponent == null)
                {
                    var comDetail = _componentRepository.GetDetail(_component.PCOM_ComponentID);
                    var comType = _componentTypeRepository.Get(x => x.CMT_ID == comDetail.COM_TypeID);
                    var comDetail3 = _componentRepository.GetDetail(_component.PCOM_ComponentID);
                    _component.PComponent = new Dashboard.Backend.DAL.Entity.Component
                    {
                        properties = comDetail.properties,
                        Status = comDetail.Status,
                        usecount = comDetail.usecount,
                        ComponentType = comType,
                        TypeName = comType.CMT_Name,
                        COM_CreateDate = comDetail.COM_CreateDate,
                        COM_ID = comDetail.COM_ID,
                        COM_Name = comDetail.COM_Name,
                        COM_Order = comDetail.COM_Order,
                        COM_ParentID = comDetail.COM_ParentID,
                        COM_Properties = comDetail.COM_Properties,
                        COM_ShowInList = comDetail.COM_ShowInList,
                        COM_Slug = comDetail.COM_Slug,
                        COM_Status = comDetail.COM_Status,
                        COM_TypeID = comDetail.COM_TypeID
                    };
                }

                // With showpassives false only status 1 children are kept, so a child with status
                // 0 is dropped together with all of its descendants.
                var components = _pageComponentService.GetList(t=> t.PCOM_ParentID == _component.PCOM_ID && (showpassives ? true : t.PCOM_Status == 1)).Data.ToList();

                foreach (var component in components)
                {
                    // A ref_comp child is pointed at the referenced component: the top-level
                    // component with the same slug is found, one of its children fetched, and this
                    // row's component id and PComponent are replaced by that child's parent id and
                    // data before mapping. The change is made only on the loaded object.
                    if (component?.PComponent?.ComponentType?.CMT_Slug == "ref_comp")
                    {
                        var refCom = _componentRepository.Get(t => t.COM_Slug == component.PComponent.COM_Slug && t.COM_ParentID == null);
                        var subcomp = _componentRepository.GetComponentByParentId(refCom.COM_ID);
                        component.PCOM_ComponentID = subcomp.COM_ParentID.Value;
                        component.PComponent = new Dashboard.Backend.DAL.Entity.Component
                        {
                            ComponentType = subcomp.ComponentType,
                            COM_CreateDate = subcomp.COM_CreateDate,
                            COM_ID = subcomp.COM_ID,
                            COM_Name = subcomp.COM_Name,
                            COM_Order = subcomp.COM_Order,
                            COM_ParentID = subcomp.COM_ParentID,
                            COM_Properties = subcomp.COM_Properties,
                            COM_ShowInList = subcomp.COM_ShowInList,
                            COM_Slug = subcomp.COM_Slug,
                            COM_Status = subcomp.COM_Status,
                            COM_TypeID = subcomp.COM_TypeID
                        };
                    }
                    // Mapping the child recurses into its own children with the same showpassives
                    // flag.
                    resultList.Add(new PageComponentModel(component, showpassives));
                }
            }


            return resultList;
        }
    }
}
