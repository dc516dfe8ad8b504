/*
 * Serves HTTP endpoints that list, read, create, update, edit and delete page types, and wraps
 * every outcome in a GenericResponse whose success flag is set only on the paths that finish.
 * Write endpoints first resolve the caller's user id from the request token through IAuthManager
 * and return early when that lookup fails. Completed changes are recorded through ILogService with
 * the user id, the client IP, the prior state and the new entity. Edit also keeps page component
 * rows in step with the type's comma-separated component slugs: new slugs get rows on every page
 * of the type, and dropped slugs have their rows removed. Each action catches its own exceptions,
 * logs them and returns a fixed error message instead of throwing.
 */
using Dashboard.Backend.BLL.Constant;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL.DTO.PageType;
using Dashboard.Backend.DAL.Entity;
using static Dashboard.Backend.DAL.Enums.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Dashboard.Backend.Controllers
{
    /// <summary>
    /// The controller token resolves to the class name without its suffix, so actions are reached
    /// as "PageType/" plus their template, for example "PageType/list".
    /// </summary>
    [Route("[controller]/")]
    [ApiController]
    public class PageTypeController : ControllerBase
    {
        private readonly IHttpContextAccessor _httpcontextService;
        /// <summary>
        /// Static but assigned in every constructor call, so all instances read the environment
        /// passed to the most recent construction.
        /// </summary>
        public static IWebHostEnvironment _webHostEnvironment;
        private IPageTypeService _PageTypeService;
        private readonly ILogger<PageTypeController> _logger;
        private readonly IAuthManager _autManager;
        private IPageService _PageService;
        private IPageComponentService _PageComponentService;
        private IComponentService _ComponentService;
        private ILogService _logService;
        private IMapper _mapper;
        private IUserService _userService;
        private IContainerService _containerService;



        /// <summary>
        /// Every dependency arrives by constructor injection and is kept in a field for the
        /// actions; none of them is used inside the constructor.
        /// </summary>
        public PageTypeController(IComponentService ComponentService, IMapper mapper, IPageComponentService PageComponentService, IPageService PageService, IWebHostEnvironment webHostEnvironment, IHttpContextAccessor httpcontextService, ILogService logService, IUserService userService, IContainerService containerService, IPageTypeService pageTypeService, ILogger<PageTypeController> logger, IAuthManager autManager)
        {
            _mapper = mapper;
            _PageTypeService = pageTypeService;
            _logger = logger;
            _autManager = autManager;
            _PageService = PageService;
            _PageComponentService = PageComponentService;
            _ComponentService = ComponentService;
            _webHostEnvironment = webHostEnvironment;
            _httpcontextService = httpcontextService;
            _logService = logService;
            _userService = userService;
            _containerService = containerService;
        }

        [Authorize]
        [HttpGet("list")]
        public async Task<GenericResponse<List<PageTypeDto>>> GetList()
        {
            // The response starts with success unset; each branch that does not explicitly succeed
            // returns it in that state.
            var response = new GenericResponse<List<PageTypeDto>>();

            try
            {
                var pageTypes = await _PageTypeService.GetList();
                // Mapping runs before the Success check, so when the service reports failure the
                // mapped list is discarded and the method falls through to the unset response.
                var data = _mapper.Map<List<Dashboard.Backend.DAL.Entity.PageType>, List<PageTypeDto>>(pageTypes.Data);

                if (pageTypes.Success)
                {                                      
                    response.data = data;
                    response.success = true;
                    return response;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in PageType/GetList");
                response.message = "Bir hata oluştu";
                return response;
            }

            return response;
        }

        [Authorize]
        [HttpPost("create")]
        [DisableRequestSizeLimit]
        
        public async Task<GenericResponse<PageTypeDto>> Create([FromForm] PageTypeDto vm)
        {
            var response = new GenericResponse<PageTypeDto>();

            try
            {
                // currentUser.data is the user id that every log entry below records as the actor.
                var currentUser = await _autManager.GetUserIdFromTokenAsync(Request);


                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                // A null component list is turned into an empty string before mapping, so the
                // entity handed to Add carries "" rather than null.
                if (vm.Components == null) {
                    vm.Components = "";
                }

                // An Id of 0 is treated as a new record and skips the lookup; a nonzero Id is
                // rejected only when a type with that Id is found.
                if (vm.Id !=  0)
                {
                    var pgt = _PageTypeService.GetById(vm.Id);
                    if (pgt != null)
                    {
                        response.message = "Page Type already exists.";
                        response.success = false;
                        return response;
                    }
                }
                
                var entity = _mapper.Map<PageTypeDto, Dashboard.Backend.DAL.Entity.PageType>(vm);
                var pageType = await _PageTypeService.Add(entity);


                // The client address is read from the current connection and stored with the log
                // entry.
                var ipAddress = _httpcontextService.HttpContext.Connection.RemoteIpAddress.ToString();
                //Log
                _logService.AddLog(currentUser.data.ToString(), "PGT_PAGE_TYPE", "ADD", entity.PGT_ID, true, LogType.PageType, ipAddress, null, entity);
                // success mirrors the service result, while data is mapped back from the entity
                // that was passed to Add.
                response.success = pageType.Success;
                response.data = _mapper.Map<Dashboard.Backend.DAL.Entity.PageType, PageTypeDto>(entity);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in PageType/Create");
                response.message = "Bir hata oluştu";
                return response;
            }

            return response;
        }

        [Authorize]
        [HttpPost("update")]
        public async Task<GenericResponse<PageTypeViewModel>> Update(PageTypeViewModel vm)
        {
            var response = new GenericResponse<PageTypeViewModel>();

            try
            {
                var currentUser = await _autManager.GetUserIdFromTokenAsync(Request);


                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                // The stored record is fetched before the update so it can be logged as the old
                // value next to the new entity.
                var oldvalue = _PageTypeService.GetById(vm.PageTypeDto.Id);
                var entity = _mapper.Map<PageTypeDto, Dashboard.Backend.DAL.Entity.PageType>(vm.PageTypeDto);
                var pageType = await _PageTypeService.Update(entity);

               
                    var ipAddress = _httpcontextService.HttpContext.Connection.RemoteIpAddress.ToString();
                    // On success the submitted view model is echoed back with the service message;
                    // on failure only a log entry is written, and the response returns with
                    // success unset and no message.
                    if (pageType.Success)
                    {
                        //Log
                        _logService.AddLog(currentUser.data.ToString(), "PGT_PAGE_TYPE", "EDIT", vm.PageTypeDto.Id, true, LogType.PageType, ipAddress, oldvalue, entity);
                        response.success = true;
                        response.data = vm;
                        response.message = pageType.Message;
                        return response;
                    }
                    else
                    {
                        //Log
                        _logService.AddLog(currentUser.data.ToString(), "PGT_PAGE_TYPE", "ADD", vm.PageTypeDto.Id, false, LogType.PageType, ipAddress, new { message = pageType.Message }, entity);
                    }
                
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in PageType/Update");
                response.message = "Bir hata oluştu";
                return response;
            }

            return response;
        }

        /// <summary>
        /// Carries no Authorize attribute, yet it still returns early unless the token lookup
        /// yields a user.
        /// </summary>
        [HttpGet("delete")]
        public async Task<GenericResponse<bool>> Delete(int id)
        {
            var response = new GenericResponse<bool>();

            try
            {
                var currentUser = await _autManager.GetUserIdFromTokenAsync(Request);

                if (currentUser == null || !currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }
                // Deletion is refused while any page has this type as PAG_TypeID; if the page
                // lookup itself reports failure, this guard does not block.
                var page = _PageService.GetPageListWithPredicate(x => x.PAG_TypeID == id);
                if (page.Success && page.Data.Any())
                {
                    response.success = false;
                    response.message = Messages.PageTypeUsing;
                    return response;
                }

                var pagetype = _PageTypeService.GetById(id);
                var ipAddress = _httpcontextService.HttpContext.Connection.RemoteIpAddress.ToString();

                // When the type is not found, a failed DELETE log entry is written and control
                // falls through to the ContentNotFound response at the end.
                if (pagetype != null)
                {
                    // Deletes by the stored PGT_ID and logs the removed entity as the old value.
                    var pageType = _PageTypeService.Delete(pagetype.PGT_ID);
                    //Log
                    _logService.AddLog(currentUser.data.ToString(), "PGT_PAGE_TYPE", "DELETE", id, true, LogType.PageType, ipAddress, null, pagetype);

                    response.success = true;
                    response.data = true;
                    response.message = Messages.Delete;
                    return response;
                }
                else
                {
                    //Log
                    _logService.AddLog(currentUser.data.ToString(), "PGT_PAGE_TYPE", "DELETE", id, false, LogType.PageType, ipAddress, null, new { message = Messages.ContentNotFound });
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in PageType/Delete");
                response.message = "Bir hata oluştu";
                return response;
            }

            response.success = false;
            response.message = Messages.ContentNotFound;
            return response;
        }
        /// <summary>
        /// Page type ids compared against PAG_TypeID in Edit; pages whose type is listed keep their
        /// component rows when a slug is dropped from the type.
        /// </summary>
        private static List<int> nonDeleteFromPages = new List<int>() { 8, 7, 5, 4, 2, 3 };
        [Route("edit")]
        [HttpPost]
        public async Task<GenericResponse<bool>> Edit([FromBody]PageTypeDto pageType, int userid)
        {
            var response = new GenericResponse<bool>();
            // The IP and token user are resolved outside the try block, so any exception in these
            // two steps is not caught by this action.
            var ipAddress = _httpcontextService.HttpContext.Connection.RemoteIpAddress.ToString();
            var currentUser = await _autManager.GetUserIdFromTokenAsync(Request);
            if (currentUser == null || !currentUser.success)
            {
                response.message = "Kullanıcı bulunamadı";
                return response;
            }
            try
            {
                if (pageType.Components == null)
                {
                    pageType.Components = "";
                }
                // Components, pages and page components are each loaded once, and every later
                // lookup filters these in-memory lists.
                var components = _ComponentService.GetList();
                var pages = _PageService.GetList(false, false, false);
                //pcomppages All Records
                var pcom = _PageComponentService.GetList();
                //tbl_pagetype's record in where pgt_id
                var oldvalue = _PageTypeService.GetById(pageType.Id);
                // A JSON round trip yields a separate copy of the stored type; oldvalue is
                // overwritten further down, so oldtype keeps the prior values for the log.
                var oldtype = JsonConvert.DeserializeObject<Dashboard.Backend.DAL.Entity.PageType>(JsonConvert.SerializeObject(oldvalue));
                //tbl_pagetype's components property list
                List<string> oldComponents = oldvalue.PGT_Components?.Split(',').ToList();
                //submitted pagetype components properties
                List<string> newComponents = pageType.Components?.Split(',').ToList();
                //tbl_pages where pag_typeid = pgt_id
                var pagesUsingType = pages.Data.Where(x => x.PAG_TypeID == pageType.Id).ToList();
                // One-based position of the slug in the submitted list, used as PCOM_Order for new
                // top-level rows; for "hero,text,footer", text gets order 2.
                int loop = 1;
                // Each submitted slug is either new (rows get added) or already stored (it is
                // removed from oldComponents), so what remains in oldComponents afterwards is
                // exactly the dropped slugs. For old "a,b,c" and new "a,c,d", d is added and b
                // remains to be removed.
                foreach (var item in newComponents)
                {
                    if (!oldComponents.Contains(item))
                    {

                        // New rows are created on every page that currently uses this type.
                        foreach (var page in pagesUsingType)
                        {
                            
                            // Each new row and its children are placed in the first container
                            // returned for the page.
                            var continer = await _containerService.GetListByPageIdAsync(page.PAG_ID);
                            var comp = components.Data.FirstOrDefault(x => x.COM_Slug == item);
                            // A slug with no matching COM_Slug adds nothing to any page.
                            if(comp != null)
                            {
                                // Top-level row for the new component, created with status 1.
                                var filter = new Dashboard.Backend.DAL.Entity.PageComponent();
                                filter.PCOM_PageID = page.PAG_ID;
                                filter.PCOM_ComponentID = comp.COM_ID;
                                filter.PCOM_CreateDate = DateTime.Now;
                                filter.PCOM_Status = 1;
                                filter.PCOM_Name = comp.COM_Name;
                                filter.PCOM_Order = loop;
                                filter.PCOM_ContainerID = continer.Data.FirstOrDefault().CON_ID;
                                _PageComponentService.Add(filter);

                                // Components whose COM_ParentID is the added component each get a
                                // child row; filter.PCOM_ID is read after Add, and its value at
                                // that point becomes both the parent and main id of each child.
                                foreach (var columns in components.Data.Where(x => x.COM_ParentID == comp.COM_ID))
                                {

                                    var keyvalue = new Dashboard.Backend.DAL.Entity.PageComponent();
                                    keyvalue.PCOM_PageID = page.PAG_ID;
                                    keyvalue.PCOM_ComponentID = columns.COM_ID;
                                    keyvalue.PCOM_ParentID = filter.PCOM_ID;
                                    keyvalue.PCOM_CreateDate = DateTime.Now;
                                    keyvalue.PCOM_Status = 1;
                                    keyvalue.PCOM_Name = columns.COM_Name;
                                    // Child rows all take order 1, whatever the position of their
                                    // parent slug.
                                    keyvalue.PCOM_Order = 1;
                                    keyvalue.PCOM_MainPcomID = filter.PCOM_ID;
                                    keyvalue.PCOM_ContainerID = continer.Data.FirstOrDefault().CON_ID;
                                    _PageComponentService.Add(keyvalue);
                                }
                                 // Writes back the snapshot taken before any change; the submitted
                                 // values are only stored by the final update after both loops.
                                 _PageTypeService.Update(oldtype);
                            }

                        }
                    }
                    else
                    {
                        // An empty slug, such as the single "" produced by splitting an empty
                        // list, is not removed here and is skipped in the removal loop below.
                        if (!string.IsNullOrEmpty(item))
                            oldComponents.Remove(item);
                    }
                    loop += 1;
                }
                // Only slugs that were stored but are absent from the submitted list reach this
                // block.
                if(oldComponents.Count() >0)
                {
                    foreach (var comp in oldComponents)
                    {
                        if(!string.IsNullOrEmpty(comp))
                        {
                            List<Page> pagesWithComponent = new List<Page>();
                            try
                            {
                                // Selects pages of this type that have at least one page component
                                // row whose component slug equals comp; if the query throws, the
                                // list becomes null and this slug is skipped.
                                pagesWithComponent = pages.Data.Where(pg => pcom.Data.Where(x => x.PCOM_PageID == pg.PAG_ID).ToList()
                                    .Where(p => components.Data.FirstOrDefault(x => x.COM_ID == p.PCOM_ComponentID)?.COM_Slug == comp).Count() > 0
                                    && pg.PAG_TypeID == pageType.Id).ToList();
                            }
                            catch (Exception)
                            {

                                pagesWithComponent = null;
                            }
                            if (pagesWithComponent != null)
                                foreach (var page in pagesWithComponent)
                                {
                                    // Because the query above already limits pages to the edited
                                    // type, this check decides for the whole type whether its
                                    // pages keep the row.
                                    if (!nonDeleteFromPages.Contains(page.PAG_TypeID.Value))
                                    {
                                        // Only the first matching row on the page is removed;
                                        // First throws when nothing matches, and the outer catch
                                        // then handles it.
                                        var _comp = pcom.Data.Where(p => p.PCOM_PageID == page.PAG_ID && components.Data.FirstOrDefault(x => x.COM_ID == p.PCOM_ComponentID)
                                            ?.COM_Slug == comp).First();
                                        // Rows are deleted from the deepest level up:
                                        // grandchildren first, then children, then the top-level
                                        // row, so each parent outlasts the rows that point to it.
                                        var subPcoms = pcom.Data.Where(p => p.PCOM_ParentID == _comp.PCOM_ID);
                                        foreach (var subcomp in subPcoms)
                                        {
                                            var subSubPcoms = pcom.Data.Where(p => p.PCOM_ParentID == subcomp.PCOM_ID);
                                            foreach (var subSubPcom in subSubPcoms)
                                            {
                                                _PageComponentService.Delete(subSubPcom);
                                            }
                                        }
                                        foreach (var subPcom in subPcoms)
                                        {
                                            _PageComponentService.Delete(subPcom);
                                        }

                                        _PageComponentService.Delete(_comp);
                                    }
                                }
                        }
                    }
                    
                }

                // The submitted fields are copied onto the loaded record and saved, while oldtype
                // still holds the earlier values for the log entry.
                oldvalue.PGT_Name = pageType.Name;
                oldvalue.PGT_Components = pageType.Components;
                oldvalue.PGT_Slug = pageType.Slug;
                oldvalue.PGT_Status = pageType.Status;
                oldvalue.PGT_HasSubPage= pageType.HasSubPage;
                oldvalue.PGT_CssClass= pageType.CssClass;

                var pageTypeeResult = await _PageTypeService.Update(oldvalue);
                //Log
                
                _logService.AddLog(currentUser.data.ToString(), "PGT_PAGE_TYPE", "EDIT", oldvalue.PGT_ID, true, LogType.PageType, ipAddress, oldtype, oldvalue);

                // The response reports success once this point is reached, and pageTypeeResult is
                // not read.
                response.success = true;
                response.data = true;
                return response;
            }
            catch (Exception ex)
            {
                //Log
                _logService.AddLog(currentUser.data.ToString(), "PGT_PAGE_TYPE", "ADD", pageType.Id, false, LogType.PageType, ipAddress, new { message = ex.Message }, pageType);
                // Before this error log, a failure entry has been written with the exception
                // message and the submitted DTO.
                _logger.LogError(ex, "Error in PageType/Edit");
                response.message = "Bir hata oluştu";
                response.data = false;
                return response;
            }
        }

        /// <summary>
        /// Returns only page types with PGT_Status equal to 1.
        /// </summary>
        [Authorize]
        [HttpGet("available")]
        public async Task<GenericResponse<List<PageTypeDto>>> Available()
        {
            var response = new GenericResponse<List<PageTypeDto>>();

            try
            {
                var pageTypes = await _PageTypeService.GetList();
                // Data.Any() is checked before Success, so an empty list returns the unset
                // response instead of an empty successful one.
                if(pageTypes.Data.Any()) { 
                    var data = _mapper.Map<List<Dashboard.Backend.DAL.Entity.PageType>, List<PageTypeDto>>(pageTypes.Data.Where(t => t.PGT_Status == 1).ToList());
                    if (pageTypes.Success)
                    {
                        response.success = true;
                        response.data = data;
                        return response;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in PageType/Available");
                response.message = "Bir hata oluştu";
                return response;
            }

            return response;
        }

        [Authorize]
        [HttpGet("detail")]
        public async Task<GenericResponse<PageTypeDto>> Detail(int id)
        {
            var response = new GenericResponse<PageTypeDto>();

            try
            {
                // success is set whenever no exception occurs; the method does not check whether a
                // type with this id exists.
                var pageType = _PageTypeService.GetById(id);
                var data = _mapper.Map<Dashboard.Backend.DAL.Entity.PageType,PageTypeDto>(pageType);

                response.success = true;
                response.data = data;
                return response;

                
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in PageType/Detail");
                response.message = "Bir hata oluştu";
                return response;
            }
        }
    }
}
