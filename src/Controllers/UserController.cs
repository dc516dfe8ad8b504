/*
 * Serves user-management HTTP endpoints. Each action first resolves the caller's user id from the
 * request token through the auth manager. If that lookup fails, the action returns a response
 * carrying a user-not-found message. Otherwise it hands the work to the user manager, passing the
 * caller's id as the acting user. Any exception is logged under the action's route name and
 * replaced with a generic error message, so the client gets a GenericResponse body instead of an
 * exception.
 */
using AutoMapper;
using Dashboard.Backend.BLL.DTO.Request.Auth;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.DTO.Response.Auth;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.Controllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Dashboard.Backend.BLL.DTO.Dashboard.Auth;

namespace Dashboard.Backend.Controllers;

/// <summary>
/// The "[controller]" token resolves to the class name without its Controller suffix, so actions
/// are reached as User/getlist, User/Detail and so on.
/// </summary>
[Route("[controller]/")]
[ApiController]
public class UserController : ControllerBase
{
    private IMapper _mapper;
    private readonly ILogger<UserController> _logger;
    private readonly IAuthManager _autManager;
    private readonly IUserManager _userManager;

    public UserController(IMapper mapper, ILogger<UserController> logger, IAuthManager autManager, IUserManager userManager)
    {
        _mapper = mapper;
        _logger = logger;
        _autManager = autManager;
        _userManager = userManager;
    }

    [HttpGet("getlist")]
    public async Task<GenericResponse<List<UserDto>>> GetList()
    {
        GenericResponse<List<UserDto>> res = new GenericResponse<List<UserDto>>();
        try
        {
            // The token is read from the current request, and its data is the caller's user id
            // that the manager call below takes.
            var userRes = await _autManager.GetUserIdFromTokenAsync(Request);
            if (!userRes.success)
            {
                res.message = "Kullanıcı bulunamadı";
                return res;
            }
            // GetList on the user manager is synchronous, and its response is returned as is
            // rather than being copied into res.
            return _userManager.GetList(userRes.data);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in User/GetList");
            res.message = "Bir hata oluştu";
            return res;
        }
    }

    [HttpGet("getclaimlist")]
    public async Task<GenericResponse<List<ClaimDto>>> GetClaimList()
    {
        GenericResponse<List<ClaimDto>> res = new GenericResponse<List<ClaimDto>>();
        try
        {
            var userRes = await _autManager.GetUserIdFromTokenAsync(Request);
            if (!userRes.success)
            {
                res.success = false;
                res.message = "Kullanıcı bulunamadı";
                return res;
            }
            return _userManager.GetClaimList(userRes.data);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in User/GetClaimList");
            res.message = "Bir hata oluştu";
            return res;
        }
    }

    /// <summary>
    /// Authorize gates the action on an authenticated principal, but the id is still taken from the
    /// token lookup below rather than from the principal.
    /// </summary>
    [Authorize]
    [HttpGet("Detail")]
    public async Task<GenericResponse<UserDetailDto>> Detail(int id)
    {
        GenericResponse<UserDetailDto> res = new GenericResponse<UserDetailDto>();
        try
        {
            var userRes = await _autManager.GetUserIdFromTokenAsync(Request);
            if (!userRes.success)
            {
                res.success = false;
                res.message = "Kullanıcı bulunamadı";
                return res;
            }

            // The first argument is the user being viewed, and the second is the requesting user
            // from the token.
            return await _userManager.GetUserByIdAsync(id, userRes.data);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in User/Detail");
            res.message = "Bir hata oluştu";
            return res;
        }
    }

    [Authorize]
    [HttpGet("delete")]
    public async Task<GenericResponse<object>> Delete(int userId)
    {
        GenericResponse<object> res = new GenericResponse<object>();
        try
        {
            var userRes = await _autManager.GetUserIdFromTokenAsync(Request);
            if (!userRes.success)
            {
                res.success = false;
                res.message = "Kullanıcı bulunamadı";
                return res;
            }
            // Besides the target and acting ids, the current HttpRequest is forwarded to the
            // manager.
            return await _userManager.DeleteUserAsync(userId, userRes.data, Request);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in User/Delete");
            res.message = "Bir hata oluştu";
            return res;
        }
    }

    [Authorize]
    [HttpPost("Edit")]
    public async Task<GenericResponse<object>> Edit([FromBody] UserDetailDto userDto)
    {
        GenericResponse<object> res = new GenericResponse<object>();
        try
        {
            var userRes = await _autManager.GetUserIdFromTokenAsync(Request);
            if (!userRes.success)
            {
                res.success = false;
                res.message = "Kullanıcı bulunamadı";
                return res;
            }
            return await _userManager.EditUserAsync(userDto, userRes.data, Request);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in User/Edit");
            res.message = "Bir hata oluştu";
            return res;
        }
    }

    [Authorize]
    [HttpPost("Add")]
    public async Task<GenericResponse<object>> Add(UserAddRequest request)
    {
        GenericResponse<object> res = new GenericResponse<object>();
        try
        {
            var userRes = await _autManager.GetUserIdFromTokenAsync(Request);
            if (!userRes.success)
            {
                res.success = false;
                res.message = "Kullanıcı bulunamadı";
                return res;
            }
            return await _userManager.AddUserAsync(request, userRes.data, Request);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in User/Add");
            res.message = "Bir hata oluştu";
            return res;
        }
    }
}
