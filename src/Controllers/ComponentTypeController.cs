/*
 * Returns the list of component types to any authenticated caller by forwarding to the component
 * type manager. No permission policy is required.
 */
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.DAL.DTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Dashboard.Backend.Controllers
{
    [Route("[controller]/")]
    [ApiController]
    public class ComponentTypeController : ControllerBase
    {
        private readonly IComponentTypeManager _componentTypeManager;
        private readonly ILogger<ComponentTypeController> _logger;

        public ComponentTypeController(IComponentTypeManager componentTypeManager, ILogger<ComponentTypeController> logger)
        {
            _componentTypeManager = componentTypeManager;
            _logger = logger;
        }

        [Authorize]
        [HttpGet("getall")]
        public GenericResponse<List<ComponentTypeDto>> GetList()
        {
            GenericResponse<List<ComponentTypeDto>> res = new GenericResponse<List<ComponentTypeDto>>();
            try
            {

                // The manager's response is returned unchanged. Only an exception produces the
                // local response below, with success false and a fixed message.
                return _componentTypeManager.GetAll();
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in ComponentType/GetAll");
                res.success = false;
                res.message = "Bir hata oluştu";
                return res;
            }
        }
    }
}
