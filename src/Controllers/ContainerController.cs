/*
 * Handles adding, listing, reordering, editing and deleting containers over HTTP by forwarding to
 * the container manager. Each write action first resolves the caller's user id from the token
 * through the auth manager and returns only a message if that fails. Otherwise the id and the
 * Request go to the manager, and its response is returned. Listing needs policy 500, while the
 * write actions need only an authenticated user. Exceptions are logged at critical level, and the
 * catch blocks set only the message, leaving success at its default.
 */
using Dashboard.Backend.BLL.DTO.Request.Container;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.DAL.DTO.Container;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Dashboard.Backend.Controllers
{
    [Route("[controller]/")]
    [ApiController]
    public class ContainerController : ControllerBase
    {
        private static IConfiguration Configuration;
        private readonly IAuthManager _authManager;
        private readonly IContainerManager _containerManager;
        private readonly ILogger<ContainerController> _logger;

        public ContainerController(IConfiguration configuration, IAuthManager authManager, IContainerManager containerManager, ILogger<ContainerController> logger)
        {
            Configuration = configuration;
            _authManager = authManager;
            _containerManager = containerManager;
            _logger = logger;
        }


        [Authorize]
        [HttpPost("addcontainer")]
        public async Task<GenericResponse<ContainerDto>> Add([FromBody] CreateContainerDto request, int userid)
        {
            var res = new GenericResponse<ContainerDto>();

            try
            {

                var userID = await _authManager.GetUserIdFromTokenAsync(Request);

                if (!userID.success)
                {
                    res.message = "Kullanıcı bulunamadı";
                    return res;
                }

                return _containerManager.Add(request, userID.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Container/Add");
                res.message = "Bir hata oluştu";
                return res;
            }
        }

        [HttpGet("containerlist")]
        [Authorize(Policy = "Permissions:500")]
        public async Task<GenericResponse<List<ContainerDto>>> List(int pageID, bool showpassives = false)
        {
            var res = new GenericResponse<List<ContainerDto>>();
            try
            {
                // The manager call is synchronous. Only its data and success are copied into a
                // fresh response, so any message the manager sets does not reach the client.
                var result = _containerManager.GetPageContainerList(pageID, showpassives);
                res.data = result.data;
                res.success = result.success;
                return res;
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Container/List");
                res.message = "Bir hata oluştu";
                return res;
            }
        }

        [HttpPost("updatecontainerorder")]
        [Authorize]
        public async Task<GenericResponse<Object>> UpdateContainerOrder(int containerId, int order)
        {
            var res = new GenericResponse<Object>();

            try
            {

                var userID = await _authManager.GetUserIdFromTokenAsync(Request);

                if (!userID.success)
                {
                    res.message = "Kullanıcı bulunamadı";
                    return res;
                }

                return _containerManager.UpdateOrder(containerId, order, userID.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Container/UpdateContainerOrder");
                res.message = "Bir hata oluştu";
                return res;
            }

        }

        [HttpPost("editcontainer")]
        [Authorize]
        public async Task<GenericResponse<Object>> Edit([FromBody] UpdateContainerDto request)
        {
            var res = new GenericResponse<Object>();

            try
            {

                var userID = await _authManager.GetUserIdFromTokenAsync(Request);

                if (!userID.success)
                {
                    res.message = "Kullanıcı bulunamadı";
                    return res;
                }

                return _containerManager.Edit(request, userID.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Container/Edit");
                res.message = "Bir hata oluştu";
                return res;
            }
        }

        /// <summary>
        /// Delete is a GET that takes the container id from the query string, matching the delete
        /// action for components.
        /// </summary>
        [HttpGet("deletecontainer")]
        [Authorize]
        public async Task<GenericResponse<Object>> Delete(int containerId)
        {
            var res = new GenericResponse<Object>();

            try
            {

                var userID = await _authManager.GetUserIdFromTokenAsync(Request);

                if (!userID.success)
                {
                    res.message = "Kullanıcı bulunamadı";
                    return res;
                }

                return _containerManager.Delete(containerId, userID.data, Request);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Container/Delete");
                res.message = "Bir hata oluştu";
                return res;
            }
        }
    }
}
