/*
 * Handles sign-in and current-user lookup over HTTP by handing the work to the captcha and auth
 * managers. Login checks the captcha token before any credential check, so a failed captcha never
 * reaches the auth manager. Me takes the bearer token from the Authorization header and passes it
 * to the auth manager along with the request. Both actions catch any exception, log it at critical
 * level, and return a GenericResponse with success false and a fixed message, so the caller always
 * gets a response body rather than an error.
 */
using Dashboard.Backend.BLL.DTO.Captcha;
using Dashboard.Backend.BLL.DTO.Dashboard.Auth;
using Dashboard.Backend.BLL.DTO.Request.Auth;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Security.Jwt;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;

namespace Dashboard.Backend.Controllers
{
    [Route("[controller]/")]
    [ApiController]
    public class AuthController : ControllerBase
    {
        private IMapper _mapper;
        private readonly ILogger<AuthController> _logger;
        private readonly ICaptchaManager _captchaManager;
        private readonly IAuthManager _authManager;
        private readonly ILogManager _logManager;

        public AuthController(IMapper mapper, ICaptchaManager captchaManager, IAuthManager authManager, ILogger<AuthController> logger, ILogManager logManager)
        {
            _mapper = mapper;
            _captchaManager = captchaManager;
            _authManager = authManager;
            _logger = logger;
            _logManager = logManager;
        }

        [HttpPost("login")]
        public async Task<GenericResponse<AccessToken>> Login(UserForLoginDto userForLoginDto)
        {
            GenericResponse<AccessToken> res = new GenericResponse<AccessToken>();

            try
            {
                // The captcha check is synchronous and must pass first. If it fails, the action
                // returns early and the auth manager is never called.
                var isValid = _captchaManager.Control(userForLoginDto.Recaptcha);

                if (!isValid.success)
                {
                    res.success = false;
                    res.message = "Captcha doğrulama hatası";
                    return res;
                }

                // After the captcha passes, the manager's response is returned unchanged,
                // including its own success flag and message. The current Request is passed along
                // with the login data.
                return await _authManager.LoginAsync(userForLoginDto, Request);

            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Auth/Login");
                res.success = false;
                res.message = "Bir hata oluştu";
                return res;

            }
        }

        [HttpGet("me")]
        [Authorize]
        public async Task<GenericResponse<UserDto>> Me()
        {
            GenericResponse<UserDto> res = new GenericResponse<UserDto>();
            try
            {
                // Replace strips every occurrence of "Bearer ", not only a leading one. A missing
                // header becomes an empty string, which the check below rejects before the manager
                // is called.
                var token = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");

                if (string.IsNullOrWhiteSpace(token))
                {
                    res.success = false;
                    res.message = "Token bilgisi bulunamadı";
                    return res;
                }

                return await _authManager.MeAsync(token, Request);
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Error in Auth/Me");
                res.success = false;
                res.message = "Bir hata oluştu";
                return res;

            }
        }
    }
}
