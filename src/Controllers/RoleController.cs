/*
 * Exposes role and permission endpoints under the Role route, and each action wraps one
 * IRoleManager call in a uniform GenericResponse envelope. Most actions first resolve the caller's
 * user id from the request's token through IAuthManager. When that lookup fails, the action stops
 * with a user-not-found message. Add, edit and delete then pass that id and the raw Request to the
 * manager so it can attribute the change. Any exception is logged with the action's name and
 * turned into a generic error message, so callers get a response body from these actions rather
 * than an exception.
 */
using Dashboard.Backend.BLL.DTO.Request.PermissionRole;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Serilog;

namespace Dashboard.Backend.Controllers
{
    /// <summary>
    /// Authorize on the class applies to every action, so GetRoles relies on it alone and does not
    /// look up the user.
    /// </summary>
    [Authorize]
    [Route("[controller]/")]
    [ApiController]
    public class RoleController : ControllerBase
    {
        private readonly ILogger<RoleController> _logger;
        private readonly IRoleManager _roleManager;
        private readonly IAuthManager _authManager;
        public RoleController(ILogger<RoleController> logger, IRoleManager roleManager, IAuthManager authManager)
        {
            _logger = logger;
            _roleManager = roleManager;
            _authManager = authManager;
        }

        [HttpGet("getAll")]
        public async Task<GenericResponse<object>> GetRoles()
        {
            // Created before the try so the catch block has an object to put the error message on;
            // if the manager call throws, this fresh instance is returned, not a manager result.
            GenericResponse<object> response = new GenericResponse<object>();
            try
            {
                response = await _roleManager.GetRolesAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Role/GetRoles");
                response.message = "Bir hata oluştu.";
            }
            return response;
        }

        [HttpPost("add")]
        public async Task<GenericResponse<object>> AddRole(AddRoleRequest req)
        {
            GenericResponse<object> response = new GenericResponse<object>();
            try
            {
                // The token lookup runs inside the try: a lookup that throws lands in the catch
                // with the generic message, while one that returns a failed result gets the
                // user-not-found message.
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı.";
                    return response;
                }
                // The resolved user id and the current Request are passed along so the manager can
                // record who made the change; the manager's response replaces the local one
                // entirely.
                response = await _roleManager.AddRoleAsync(req, currentUser.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Role/AddRole");
                response.message = "Bir hata oluştu.";
            }
            return response;
        }

        [HttpPost("edit")]
        public async Task<GenericResponse<object>> EditRole(EditRoleRequest req)
        {
            GenericResponse<object> response = new GenericResponse<object>();
            try
            {
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı.";
                    return response;
                }
                response = await _roleManager.EditRoleAsync(req, currentUser.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Role/EditRole");
                response.message = "Bir hata oluştu.";
            }
            return response;
        }

        [HttpGet("getPermissionList")]
        public async Task<GenericResponse<object>> GetPermissionList()
        {
            GenericResponse<object> response = new GenericResponse<object>();
            try
            {
                // The user id is resolved only as a gate here; GetPermissionListAsync receives
                // nothing from it.
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı.";
                    return response;
                }
                response = await _roleManager.GetPermissionListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Role/GetPermissionList");
                response.message = "Bir hata oluştu.";
            }
            return response;
        }

        [HttpGet("getById")]
        public async Task<GenericResponse<object>> GetRoleById(int roleId)
        {
            GenericResponse<object> response = new GenericResponse<object>();
            try
            {
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı.";
                    return response;
                }
                response = await _roleManager.GetRoleByIdAsync(roleId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Role/GetRoleById");
                response.message = "Bir hata oluştu.";
            }
            return response;
        }

        /// <summary>
        /// Deletion is reached with a GET that carries roleId in the query string, e.g. the route
        /// prefix plus delete?roleId=5.
        /// </summary>
        [HttpGet("delete")]
        public async Task<GenericResponse<object>> DeleteRole(int roleId)
        {
            GenericResponse<object> response = new GenericResponse<object>();
            try
            {
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı.";
                    return response;
                }
                // As with add and edit, the acting user id and the Request go to the manager
                // alongside the role id.
                response = await _roleManager.DeleteRoleByIdAsync(roleId, currentUser.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Role/DeleteRole");
                response.message = "Bir hata oluştu.";
            }
            return response;
        }
    }
}
