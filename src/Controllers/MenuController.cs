/*
 * Exposes menu management over HTTP: list, fetch, create, update, copy and delete, each returning
 * a GenericResponse envelope instead of throwing. Every write action first resolves the caller's
 * user id from the request token, calls IMenuService, maps entities to MenuDto with AutoMapper,
 * and records an audit entry with old and new values plus the client IP. Reads skip the user
 * lookup and the audit entry. Any exception is logged and becomes a fixed error message with
 * success left unset.
 */
using AutoMapper;

using Dashboard.Backend.BLL.DTO.Dashboard.ViewModel;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.BLL.Managers;
using Dashboard.Backend.DAL.DTO.Menu;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Enums;

using Ionic.Zip;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

namespace Dashboard.Backend.Controllers;

[Route("[controller]/")]
[ApiController]
public class MenuController : ControllerBase
{
    /// <summary>
    /// Static, so all controller instances share this one field, and each new instance overwrites
    /// it in the constructor.
    /// </summary>
    public static IWebHostEnvironment? _webHostEnvironment;

    private readonly IMapper _mapper;
    private readonly IMenuService _menuService;
    private readonly ILogService _logService;

    private readonly ILogger<MenuController> _logger;
    private readonly IAuthManager _authManager;

    private readonly IHttpContextAccessor _httpContextAccessor;

    public IConfiguration Configuration { get; }

    public MenuController(
        IWebHostEnvironment webHostEnvironment,
        IMapper mapper,
        IMenuService menuService,
        ILogService logService,
        IConfiguration configuration,
        ILogger<MenuController> logger,
        IAuthManager authManager,
        IHttpContextAccessor httpContextAccessor)
    {
        _webHostEnvironment = webHostEnvironment;
        _menuService = menuService;
        _mapper = mapper;
        _logService = logService;
        _logger = logger;
        _authManager = authManager;
        _httpContextAccessor = httpContextAccessor;
        Configuration = configuration;
    }

    /// <summary>
    /// Deletes depth-first, removing every descendant before the menu itself. For A with children B
    /// (which has child C) and D, deletions run C, B, D, then A.
    /// </summary>
    [NonAction]
    async Task MenuDeleteRecursive(Menu menu)
    {
        if (menu.SubMenus != null)
        {
            // Each pass removes the first child from the in-memory collection after deleting it,
            // so the loop moves on and ends once the collection is empty.
            while (menu.SubMenus.Count() > 0)
            {
                await MenuDeleteRecursive(menu.SubMenus.First());
                menu.SubMenus.Remove(menu.SubMenus.First());
            }
        }

        await _menuService.Delete(menu);
    }

    /// <summary>
    /// A GET request performs the deletion here, and it cascades to all descendants through
    /// MenuDeleteRecursive.
    /// </summary>
    [Authorize]
    [HttpGet("delete")]
    public async Task<GenericResponse<object>> Delete(int menuId)
    {
        var response = new GenericResponse<object>();

        try
        {
            // The token's user id is needed for the audit entry. If it cannot be resolved, the
            // action stops before any data is touched.
            var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
            if (!currentUser.success)
            {
                response.message = "Kullanıcı bulunamadı";
                return response;
            }

            var menuResult = await _menuService.GetList();

            if (!menuResult.Success)
            {
                response.message = menuResult.Message;
                return response;
            }

            // Looks up the id in the full menu list loaded by GetList, not through GetByIdAsync.
            var menu = menuResult.Data.FirstOrDefault(x => x.MNU_ID == menuId);
            if (menu == null)
            {
                response.message = "Menu bulunamadı";
                return response;
            }

            await MenuDeleteRecursive(menu);

            // Mapping happens after the deletion. The DTO reflects the entity as it is held in
            // memory, and its SubMenus collection has already been emptied by the recursion.
            var menuDTO = _mapper.Map<Menu, MenuDto>(menu);


            // RemoteIpAddress can be null, in which case the logged IP is null.
            string ipAddr = _httpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString();
            // A delete is logged with no old value and the deleted menu's DTO as the new value.
            _logService.AddLog(currentUser.data.ToString(), "MNU_MENU", "DELETE", menu.MNU_ID, true, Enums.LogType.Dashboard, ipAddr, null, menuDTO);

            response.success = true;
            response.data = menuDTO;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in Menu/Delete");
            response.message = "Bir hata oluştu";
        }

        return response;
    }

    [Authorize]
    [HttpPost("update")]
    public async Task<GenericResponse<MenuDto>> Update([FromForm] MenuViewModel vm)
    {
        var response = new GenericResponse<MenuDto>();
        try
        {
            var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
            if (!currentUser.success)
            {
                response.message = "Kullanıcı bulunamadı";
                return response;
            }

            var databaseMenuResult = await _menuService.GetByIdAsync(vm.MenuDto.Id);
            if (!databaseMenuResult.Success)
            {
                response.message = databaseMenuResult.Message;
                return response;
            }

            // Takes the snapshot before the entity is mutated, so the audit entry can record both
            // the before and after states.
            MenuDto oldMenu = _mapper.Map<Menu, MenuDto>(databaseMenuResult.Data);

            // Every editable field is overwritten from the form, including with null or empty
            // values. Changing ParentId moves the menu under another parent. MNU_ID is left
            // unchanged.
            databaseMenuResult.Data.MNU_Title = vm.MenuDto.Title;
            databaseMenuResult.Data.MNU_Url = vm.MenuDto.Url;
            databaseMenuResult.Data.MNU_Order = vm.MenuDto.Order;
            databaseMenuResult.Data.MNU_ParentID = vm.MenuDto.ParentId;
            databaseMenuResult.Data.MNU_Status = vm.MenuDto.Status;
            databaseMenuResult.Data.MNU_Slug = vm.MenuDto.Slug;
            databaseMenuResult.Data.MNU_Icon = vm.MenuDto.Icon;
            databaseMenuResult.Data.MNU_Target = vm.MenuDto.Target;
            databaseMenuResult.Data.MNU_Class = vm.MenuDto.MenuClass;
            databaseMenuResult.Data.MNU_Description = vm.MenuDto.Description;
            // Treats an empty string or the literal text "null" as no image, because a form post
            // can send a missing value as that text.
            databaseMenuResult.Data.MNU_Image = !string.IsNullOrEmpty(vm.MenuDto.Image) && vm.MenuDto.Image != "null" ? vm.MenuDto.Image : null;

            var updateResult = await _menuService.Update(databaseMenuResult.Data);
            if (!updateResult.Success)
            {
                response.message = updateResult.Message;
                return response;
            }

            // Mapped from the same entity after Update succeeds, so it reflects the saved values.
            MenuDto newMenu = _mapper.Map<Menu, MenuDto>(databaseMenuResult.Data);

            string ipAddr = _httpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString();

            _logService.AddLog(currentUser.data.ToString(), "MNU_MENU", "EDIT", databaseMenuResult.Data.MNU_ID, true, Enums.LogType.Dashboard, ipAddr, oldMenu, newMenu);

            response.success = true;
            response.data = newMenu;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in Menu/Update");
            response.message = "Bir hata oluştu";
        }

        return response;
    }

    [Authorize]
    [HttpGet("copy")]
    public async Task<GenericResponse<MenuDto>> Copy(int menuId)
    {
        var response = new GenericResponse<MenuDto>();
        try
        {
            var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
            if (!currentUser.success)
            {
                response.message = "Kullanıcı bulunamadı";
                return response;
            }

            var menuResult = await _menuService.GetByIdAsync(menuId);
            if (!menuResult.Success)
            {
                response.message = menuResult.Message;
                return response;
            }

            // Passes the source's own parent id, so the copy is created as a sibling of the
            // original. Any duplication logic beyond that is up to IMenuService.Copy.
            var copyResult = await _menuService.Copy(menuResult.Data, menuResult.Data.MNU_ParentID);
            if (!copyResult.Success)
            {
                response.message = copyResult.Message;
                return response;
            }

            MenuDto copyMenuDTO = _mapper.Map<Menu, MenuDto>(copyResult.Data);

            string ipAddr = _httpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString();
            // The audit entry records the new copy's id, not the source id.
            _logService.AddLog(currentUser.data.ToString(), "MNU_MENU", "COPY", copyResult.Data.MNU_ID, true, Enums.LogType.Dashboard, ipAddr, null, copyMenuDTO);

            response.success = true;
            response.data = copyMenuDTO;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in Menu/Copy");
            response.message = "Bir hata oluştu";
        }

        return response;
    }

    [Authorize]
    [HttpPost("create")]
    public async Task<GenericResponse<MenuDto>> Create([FromForm] MenuViewModel vm)
    {
        var response = new GenericResponse<MenuDto>();
        try
        {
            var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
            if (!currentUser.success)
            {
                response.message = "Kullanıcı bulunamadı";
                return response;
            }

            // The whole MenuDto from the form goes through AutoMapper, so the entity's fields come
            // from the mapping profile, apart from Image, which is set below.
            var menu = _mapper.Map<MenuDto, Menu>(vm.MenuDto);
            // Image is set after mapping, so the value sent overrides whatever the mapping
            // produced. An empty Image, or the literal text "null", is stored as null, as in Update.
            menu.MNU_Image = !string.IsNullOrEmpty(vm.MenuDto.Image) && vm.MenuDto.Image != "null" ? vm.MenuDto.Image : null;

            var addResult = await _menuService.Add(menu);
            if (!addResult.Success)
            {
                response.message = addResult.Message;
                return response;
            }

            // Maps the entity after Add, so any values Add set on it, such as the id used in the
            // log below, appear in the response.
            MenuDto createdMenu = _mapper.Map<Menu, MenuDto>(menu);

            string ipAddr = _httpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString();
            _logService.AddLog(currentUser.data.ToString(), "MNU_MENU", "ADD", menu.MNU_ID, true, Enums.LogType.Dashboard, ipAddr, null, createdMenu);

            response.success = true;
            response.data = createdMenu;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in Menu/Create");
            response.message = "Bir hata oluştu";
        }

        return response;
    }

    [Authorize]
    [HttpGet("getall")]
    public async Task<GenericResponse<List<MenuDto>>> GetList(int? parentId)
    {
        var response = new GenericResponse<List<MenuDto>>();
        try
        {
            var result = await _menuService.GetList();
            if (!result.Success)
            {
                response.message = result.Message;
                return response;
            }

            List<Menu> menus;
            // A null parentId returns the top-level menus. Otherwise it returns the direct
            // children of that parent. For parentId 5, it returns the menus whose MNU_ParentID is
            // 5, sorted by MNU_Order ascending. Only one level is returned, never grandchildren.
            if (parentId == null)
                menus = result.Data.Where(x => (x.MNU_ParentID == null)).OrderBy(x => x.MNU_Order).ToList();
            else
                menus = result.Data.Where(x => x.MNU_ParentID == parentId).OrderBy(x => x.MNU_Order).ToList();

            var menuDTO = _mapper.Map<List<Menu>, List<MenuDto>>(menus);

            response.success = true;
            response.data = menuDTO;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in Menu/GetList");
            response.message = "Bir hata oluştu";
        }

        return response;
    }

    [Authorize]
    [HttpGet("getbyid")]
    public async Task<GenericResponse<MenuDto>> GetByIdAsync(int id)
    {
        var response = new GenericResponse<MenuDto>();
        try
        {
            // A failed lookup, such as an unknown id, returns the service's own message with no
            // data.
            var result = await _menuService.GetByIdAsync(id);
            if (!result.Success)
            {
                response.message = result.Message;
                return response;
            }

            var dto = _mapper.Map<Menu, MenuDto>(result.Data);
            response.success = true;
            response.data = dto;
        }
        catch (Exception ex)
        {
            // The log text says GetById while the action method is named GetByIdAsync. Search logs
            // by this string.
            _logger.LogError(ex, "Error in Menu/GetById");
            response.message = "Bir hata oluştu";
        }

        return response;
    }
}
