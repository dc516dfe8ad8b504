/*
 * Exposes create, edit, copy, delete, lookup and listing of components over HTTP, and each action
 * has its own permission policy. Write actions first resolve the caller's user id from the request
 * token through the auth manager and stop with a message if that fails. Otherwise the id and the
 * Request go to the component manager, and its GenericResponse is returned unchanged. Read actions
 * skip the user lookup. Every action catches any exception, logs it at critical level, and returns
 * success false with a fixed message.
 */
using Dashboard.Backend.BLL.DTO.Dashboard.ViewModel;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL.DTO;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;

namespace Dashboard.Backend.Controllers
{
    [Route("[controller]/")]
    [ApiController]
    public class ComponentController : ControllerBase
    {
        private readonly ILogger<ComponentController> _logger;
        private readonly IComponentManager _componentManager;
        private readonly IAuthManager _authManager;
        private readonly IHttpContextAccessor _httpcontextService;
        public static IWebHostEnvironment _webHostEnvironment;
        private IComponentService _ComponentService;
        private IPageComponentService _PageComponentService;
        private IMapper _mapper;
        public List<DAL.Entity.Component> deleteList = new List<DAL.Entity.Component>();

        public ComponentController(IPageComponentService PageComponentService, IMapper mapper, IComponentService ComponentService, IWebHostEnvironment webHostEnvironment, IHttpContextAccessor httpcontextService, IComponentManager componentManager, IAuthManager authManager, ILogger<ComponentController> logger)
        {
            _ComponentService = ComponentService;
            _mapper = mapper;
            _webHostEnvironment = webHostEnvironment;
            _httpcontextService = httpcontextService;
            _PageComponentService = PageComponentService;
            _componentManager = componentManager;
            _authManager = authManager;
            _logger = logger;
        }

        /// <summary>
        /// Delete is a GET that takes the component id from the query string and is gated by policy
        /// 252.
        /// </summary>
        [HttpGet("delete")]
        [Authorize(Policy = "Permissions:252")]


        public async Task<GenericResponse<object>> Delete(int componentID)
        {
            GenericResponse<object> res = new GenericResponse<object>();
            try
            {

                var userID = await _authManager.GetUserIdFromTokenAsync(Request);

                // When the user id cannot be resolved, only the message is set and no manager call
                // is made. success keeps whatever default GenericResponse gives it.
                if (!userID.success)
                {
                    res.message = "Kullanıcı bulunamadı";
                    return res;
                }

                // This is the only write action here that awaits an asynchronous manager method.
                // The other write actions call the manager synchronously.
                return await _componentManager.DeleteAsync(componentID, userID.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Component/Delete");
                res.success = false;
                res.message = "Bir hata oluştu";
                return res;
            }

        }

        [HttpPost("create")]
        [Authorize(Policy = "Permissions:250")]
        [DisableRequestSizeLimit]
        public async Task<GenericResponse<Object>> Create(ComponentViewModel vm)
        {
            GenericResponse<Object> res = new GenericResponse<Object>();
            try
            {

                var userID = await _authManager.GetUserIdFromTokenAsync(Request);

                if (!userID.success)
                {
                    res.message = "Kullanıcı bulunamadı";
                    return res;
                }

                // The manager's synchronous result, including its success and message, goes back
                // to the client as is.
                return _componentManager.Create(vm, userID.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Component/Create");
                res.success = false;
                res.message = "Bir hata oluştu";
                return res;
            }
        }

        [HttpPost("edit")]
        [Authorize(Policy = "Permissions:251")]
        public async Task<GenericResponse<Object>> Edit(ComponentViewModel vm)
        {
            GenericResponse<Object> res = new GenericResponse<Object>();
            try
            {

                var userID = await _authManager.GetUserIdFromTokenAsync(Request);

                if (!userID.success)
                {
                    res.message = "Kullanıcı bulunamadı";
                    return res;
                }

                // Edit follows the same flow and uses the same view model as Create. It differs
                // only in the manager method it calls and in requiring policy 251.
                return _componentManager.Edit(vm, userID.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Component/Edit");
                res.success = false;
                res.message = "Bir hata oluştu";
                return res;
            }
        }

        /// <summary>
        /// Reads are gated by policy 253 but do not resolve the caller's user id.
        /// </summary>
        [HttpGet("getbyid")]
        [Authorize(Policy = "Permissions:253")]
        public async Task<GenericResponse<ComponentDto>> GetById(int id)
        {
            GenericResponse<DAL.DTO.ComponentDto> res = new GenericResponse<DAL.DTO.ComponentDto>();

            try
            {

                // The component is fetched by id alone, with no per-user check, so any caller that
                // passes policy 253 can read it.
                return _componentManager.GetById(id);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Component/GetById");
                res.success = false;
                res.message = "Bir hata oluştu";
                return res;
            }
        }

        /// <summary>
        /// Copy is a GET and uses policy 250, the same policy as Create, so any caller allowed to
        /// create components can also copy them.
        /// </summary>
        [HttpGet("copy")]
        [Authorize(Policy = "Permissions:250")]
        public async Task<GenericResponse<Object>> Copy(int componentID)
        {
            GenericResponse<Object> res = new GenericResponse<Object>();
            try
            {

                var userID = await _authManager.GetUserIdFromTokenAsync(Request);

                if (!userID.success)
                {
                    res.message = "Kullanıcı bulunamadı";
                    return res;
                }

                return _componentManager.Copy(componentID, userID.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Component/Copy");
                res.success = false;
                res.message = "Bir hata oluştu";
                return res;
            }
        }


        /// <summary>
        /// onlyActive defaults to false when it is left out of the query string. It is passed
        /// straight to the manager together with parentID.
        /// </summary>
        [HttpGet("getall")]
        [Authorize(Policy = "Permissions:253")]
        public async Task<GenericResponse<List<ComponentDto>>> List(int parentID, bool onlyActive = false)
        {
            GenericResponse<List<ComponentDto>> res = new GenericResponse<List<ComponentDto>>();
            try
            {
                return _componentManager.GetAll(parentID, onlyActive);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Component/List");
                res.success = false;
                res.message = "Bir hata oluştu";
                return res;
            }

        }
    }
}
