/*
 * Serves authorized read-only endpoints for log entries, each passing the call to an injected
 * ILogManager and returning its GenericResponse unchanged. If the manager throws, the action logs
 * the exception under its route name and returns a new response holding a generic error message,
 * so clients get a response body instead of an unhandled exception.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Microsoft.AspNetCore.Authorization;
using Dashboard.Backend.BLL.DTO.Response;
using System.Threading.Tasks;

namespace Dashboard.Backend.Controllers
{
    /// <summary>
    /// The route template resolves to "Log/", so actions are reached at paths such as Log/getall.
    /// </summary>
    [Route("[controller]/")]
    [ApiController]
    public class LogController : ControllerBase
    {
        private readonly ILogger<LogController> _logger;
        private readonly ILogManager _logManager;

        public LogController(ILogger<LogController> logger, ILogManager logManager)
        {
            _logger = logger;
            _logManager = logManager;
        }

        [Authorize]
        [HttpGet("getall")]
        public async Task<GenericResponse<object>> GetList()
        {
            // Created before the call so the catch block has a response to fill; it is discarded
            // when the manager succeeds.
            GenericResponse<object> res = new GenericResponse<object>();

            try
            {
                return await _logManager.GetLogsAsync();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error in Log/GetList");
                // Only this action explicitly marks its failure response as unsuccessful.
                res.success = false;
                res.message = "Bir hata oluştu";

                return res;
            }
        }

        [Authorize]
        [HttpGet("ListWithFilter")]
        public async Task<GenericResponse<object>> ListWithFilter(int page, int type, string date, string dateEnd, int itemCount = 30, int pageid = 0, int pcomid = 0)
        {
            GenericResponse<object> res = new GenericResponse<object>();

            try
            {
                // Query values the client omits fall back to 30 items, pageid 0 and pcomid 0;
                // every argument goes to the manager unchanged.
                return await _logManager.GetLogsWithFilter(page, type, date, dateEnd, itemCount, pageid, pcomid);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error in Log/ListWithFilter");
                res.message = "Bir hata oluştu";

                return res;
            }
        }

        [Authorize]
        [HttpGet("getbyid")]
        public async Task<GenericResponse<object>> GetById(int id)
        {
            GenericResponse<object> res = new GenericResponse<object>();

            try
            {
                return await _logManager.GetByIdAsync(id);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error in Log/GetById");
                res.message = "Bir hata oluştu";

                return res;
            }
        }
    }
}
