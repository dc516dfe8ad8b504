/*
 * Serves create, update, delete and lookup endpoints for settings under the Setting route, using
 * AutoMapper to convert between the Setting entity handled by ISettingService and the SettingDto
 * exchanged with clients. Writes follow a fixed order: resolve the caller from the token, call the
 * service, and only after it reports success write an audit entry through ILogService. That entry
 * carries the caller id, the client IP and the before and after values. Reads skip the user lookup
 * and rely on the Authorize attribute placed on each action. Every action catches exceptions, logs
 * them and returns a GenericResponse with a generic error message instead of throwing.
 */
using AutoMapper;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Enums;
using Dashboard.Backend.DAL.DTO.Setting;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;

namespace Dashboard.Backend.Controllers
{

    /// <summary>
    /// Authorization is declared per action rather than on the class.
    /// </summary>
    [Route("[controller]/")]
    [ApiController]
    public class SettingController : ControllerBase
    {

        private readonly IMapper _mapper;
        private readonly ISettingService _settingService;
        private readonly ILogService _logService;
        private readonly ILogger<SettingController> _logger;
        private readonly IAuthManager _authManager;
        /// <summary>
        /// Used only to read the client's remote IP for audit entries.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;

        public SettingController(IMapper mapper, ISettingService settingService, ILogService logService, ILogger<SettingController> logger, IAuthManager authManager, IHttpContextAccessor httpContextAccessor)
        {
            _settingService = settingService;
            _mapper = mapper;
            _logService = logService;
            _logger = logger;
            _authManager = authManager;
            _httpContextAccessor = httpContextAccessor;
        }

        [Authorize]
        [HttpGet("delete")]
        public async Task<GenericResponse<object>> Delete(int id)
        {
            // Delete is a GET that takes id from the query string and, on success, returns the
            // removed setting as data.
            var response = new GenericResponse<object>();
            try
            {
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }
                // The setting is fetched first so the deleted record can still be mapped, audited
                // and returned after Delete succeeds; an id the service cannot find stops here
                // with the service's message.
                var getResult = await _settingService.GetById(id);
                if (!getResult.Success)
                {
                    response.message = getResult.Message;
                    return response;
                }

                var result = await _settingService.Delete(getResult.Data);
                if (!result.Success)
                {
                    response.message = result.Message;
                    return response;
                }
                var dto = _mapper.Map<SettingDto>(getResult.Data);
                // RemoteIpAddress may be null, and the null-conditional then passes a null IP to
                // the audit entry instead of throwing.
                var clientIp = _httpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString();
                // Passes null and the deleted setting's DTO as the last two arguments, the same
                // slots Update fills with its old and new values.
                _logService.AddLog(currentUser.data.ToString(), "SET_SETTING", "DELETE", id, true, Enums.LogType.Setting, clientIp, null, dto);
                response.success = true;
                response.data = dto;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Setting/Delete");
                response.message = "Bir hata oluştu";
            }

            return response;
        }

        [Authorize]
        [HttpPost("update")]
        public async Task<GenericResponse<SettingDto>> Update(SettingDto vm)
        {
            var response = new GenericResponse<SettingDto>();
            // A body without an Id returns at once with the untouched response, before any token
            // or service call, because the old record is looked up by that key.
            if (vm != null && !vm.Id.HasValue) return response;

            try
            {
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }
                var oldModel = await _settingService.GetById(vm.Id.Value);
                if (!oldModel.Success)
                {
                    response.message = oldModel.Message;
                    return response;
                }
                // Mapped before Update runs so the audit entry holds the state from before the
                // change.
                var oldValue = _mapper.Map<SettingDto>(oldModel.Data);
                // The incoming DTO becomes a new Setting entity that the service updates; the
                // entity returned by GetById is used only for the audit.
                var dto = _mapper.Map<Setting>(vm);

                var result = await _settingService.Update(dto);
                if (!result.Success)
                {
                    response.message = result.Message;
                    return response;
                }
                var clientIp = _httpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString();
                _logService.AddLog(currentUser.data.ToString(), "SET_SETTING", "EDIT", vm.Id, true, Enums.LogType.Setting, clientIp, oldValue, dto);
                response.success = true;
                // The response echoes the request DTO, not a value read back from storage.
                response.data = vm;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Setting/Update");
                response.message = "Bir hata oluştu";
            }

            return response;
        }

        [Authorize]
        [HttpPost("create")]
        public async Task<GenericResponse<SettingDto>> Create(SettingDto vm)
        {
            var response = new GenericResponse<SettingDto>();
            try
            {
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }
                var dto = _mapper.Map<Setting>(vm);

                var result = await _settingService.Add(dto);
                if (!result.Success)
                {
                    response.message = result.Message;
                    return response;
                }
                // The entity is mapped back after Add returns, and dto.SET_ID is read at that
                // point too, so the response and the audit use the entity's state after the
                // service call rather than the request as sent.
                var newValue = _mapper.Map<SettingDto>(dto);
                var clientIp = _httpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString();
                _logService.AddLog(currentUser.data.ToString(), "SET_SETTING", "ADD", dto.SET_ID, true, Enums.LogType.Setting, clientIp, null, newValue);
                response.success = true;
                response.data = newValue;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Setting/Create");
                response.message = "Bir hata oluştu";
            }

            return response;
        }


        [Authorize]
        [HttpGet("getall")]
        public async Task<GenericResponse<List<SettingDto>>> GetList(int? parent_id)
        {
            var response = new GenericResponse<List<SettingDto>>();

            try
            {
                // With parent_id in the query, e.g. getall?parent_id=3, the list comes from
                // GetListByParentId(3); without it, GetList supplies the list.
                if (parent_id.HasValue)
                {
                    var result = await _settingService.GetListByParentId(parent_id.Value);
                    if (!result.Success)
                    {
                        response.message = result.Message;
                        return response;
                    }
                    var dto = result.Data.Select(item => _mapper.Map<SettingDto>(item)).ToList();
                    response.success = true;
                    response.data = dto;
                    return response;
                }
                else
                {
                    var result = await _settingService.GetList();
                    if (!result.Success)
                    {
                        response.message = result.Message;
                        return response;
                    }
                    var dto = result.Data.Select(item => _mapper.Map<SettingDto>(item)).ToList();
                    response.success = true;
                    response.data = dto;
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Setting/GetList");
                response.message = "Bir hata oluştu";
            }

            return response;
        }

        [Authorize]
        [HttpGet("getSettings")]
        public async Task<GenericResponse<List<SettingDto>>> GetSettings(string prefix)
        {
            var response = new GenericResponse<List<SettingDto>>();
            try
            {
                // Prefix filtering happens in memory over the full list from GetList, so every
                // setting is loaded on each call.
                var result = await _settingService.GetList();
                if (!result.Success)
                {
                    response.message = result.Message;
                    return response;
                }
                // StartsWith(string) is case-sensitive and uses the current culture, so prefix
                // MAIL keeps MAIL_HOST but not mail_host; a null prefix makes StartsWith throw,
                // and the catch turns that into the generic error message.
                var dto = result.Data.Where(t => t.SET_Name.StartsWith(prefix)).Select(item => _mapper.Map<SettingDto>(item)).ToList();
                response.success = true;
                response.data = dto;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Setting/GetSettings");
                response.message = "Bir hata oluştu";
            }
            return response;
        }

        [Authorize]
        [HttpGet("getbyid")]
        public async Task<GenericResponse<SettingDto>> GetById(int id)
        {
            var response = new GenericResponse<SettingDto>();

            try
            {
                // Unlike the write actions, these reads do not resolve the caller first, so no
                // user-not-found message comes from here.
                var result = await _settingService.GetById(id);
                if (!result.Success)
                {
                    response.message = result.Message;
                    return response;
                }
                var dto = _mapper.Map<SettingDto>(result.Data);
                response.success = true;
                response.data = dto;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Setting/GetById");
                response.message = "Bir hata oluştu";
            }

            return response;
        }
    }
}
