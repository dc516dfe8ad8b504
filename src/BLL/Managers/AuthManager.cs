/*
 * Handles dashboard sign-in, identity lookup and captcha checks. LoginAsync finds the user by
 * e-mail, checks the password against the stored hash and salt, and asks the token helper for an
 * access token. MeAsync and GetUserIdFromTokenAsync work the other way: they read the "id" claim
 * back out of a token string or the request's principal and load that user. ToDto is the
 * user-to-DTO mapping that UserManager also uses. CaptchaManager posts the captcha answer to a
 * configured URL and turns any error into an unsuccessful result.
 */
using System.IdentityModel.Tokens.Jwt;
using AutoMapper;
using Dashboard.Backend.BLL.DTO.Captcha;
using Dashboard.Backend.BLL.DTO.Dashboard.Auth;
using Dashboard.Backend.BLL.DTO.Request.Auth;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Helpers;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Repositories;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.Infrastructure.Security.Jwt;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Dashboard.Backend.BLL.Managers
{
    public class AuthManager : IAuthManager
    {
        private readonly IUserService _userService;
        private readonly IOperationClaimService _operationClaimService;
        private readonly IUserOperationClaimRepository _userOperationClaimRepository;
        private readonly ITokenHelper _tokenHelper;
        private readonly IMapper _mapper;

        public AuthManager(IUserService userService, IOperationClaimService operationClaimService, IUserOperationClaimRepository userOperationClaimRepository, ITokenHelper tokenHelper, IMapper mapper)
        {
            _userService = userService;
            _operationClaimService = operationClaimService;
            _userOperationClaimRepository = userOperationClaimRepository;
            _tokenHelper = tokenHelper;
            _mapper = mapper;
        }

        public async Task<GenericResponse<AccessToken>> LoginAsync(UserForLoginDto dto, HttpRequest request)
        {
            // The username field is looked up as an e-mail address. An empty username skips the
            // lookup, so it fails the same way as an unknown user.
            var user = string.IsNullOrEmpty(dto.Username) ? null : _userService.GetByMail(dto.Username);
            // An unknown user and a wrong password get the same reply with success left unset, so
            // the caller cannot tell which check failed.
            if (user == null || !HashingHelper.VerifyPasswordHash(dto.Password, user.USR_PasswordHash, user.USR_PasswordSalt))
                return new GenericResponse<AccessToken> { message = "Kullanıcı adı veya şifre hatalı" };
            // The token is built from only the user's id and e-mail.
            return new GenericResponse<AccessToken> { success = true, data = await _tokenHelper.CreateToken(user.USR_ID, user.USR_Email) };
        }

        /// <summary>
        /// The request parameter is not read; the user comes only from the token string.
        /// </summary>
        public Task<GenericResponse<UserDto>> MeAsync(string token, HttpRequest request)
        {
            // Takes the first claim of type "id". A token without one leaves id null, which then
            // fails TryParse. A string that is not a JWT makes ReadJwtToken throw.
            var id = new JwtSecurityTokenHandler().ReadJwtToken(token).Claims.FirstOrDefault(c => c.Type == "id")?.Value;
            // A non-numeric id or a user that GetById does not return both end in the not-found
            // reply.
            var user = int.TryParse(id, out var userId) ? _userService.GetById(userId).Data : null;
            if (user == null) return Task.FromResult(new GenericResponse<UserDto> { message = "Kullanıcı bulunamadı" });
            var dto = ToDto(user);
            // Collects the claim ids linked to this user. The next line keeps only the operation
            // claims with those ids. For example, links to 2 and 5 give the ClaimDto list for
            // claims 2 and 5, in the order the claim service returns them.
            var claimIds = _userOperationClaimRepository.GetList(x => x.UOC_UserID == userId).Select(x => x.UOC_OperationClaimID).ToList();
            dto.Claims = _mapper.Map<List<ClaimDto>>(_operationClaimService.GetList().Data.Where(c => claimIds.Contains(c.OC_ID)));
            return Task.FromResult(new GenericResponse<UserDto> { success = true, data = dto });
        }

        /// <summary>The "id" claim of the authenticated request, when that user still exists.</summary>
        public Task<GenericResponse<int>> GetUserIdFromTokenAsync(HttpRequest request)
        {
            // Reads the principal that authentication already put on the request, not a raw token
            // string as MeAsync does.
            var id = request.HttpContext.User.Claims.FirstOrDefault(c => c.Type == "id")?.Value;
            var exists = int.TryParse(id, out var userId) && _userService.GetById(userId).Success;
            // On failure, data is 0 and the not-found message is set.
            return Task.FromResult(new GenericResponse<int> { success = exists, data = exists ? userId : 0, message = exists ? null : "Kullanıcı bulunamadı" });
        }

        /// <summary>
        /// Copies profile fields only. No password hash or salt and no claims are included; MeAsync
        /// adds the claims afterwards.
        /// </summary>
        public static UserDto ToDto(User user) => new()
        {
            Id = user.USR_ID, Name = user.USR_Name, Email = user.USR_Email, UsePublish = user.USR_UsePublish,
            Pages = user.USR_Pages, Type = user.USR_Type, RoleId = user.USR_RoleID
        };
    }

    /// <summary>
    /// Checks a reCAPTCHA-style token: POSTs secret and response to Captcha:VerifyUrl and reads
    /// {success}. A node without Captcha:VerifyUrl does not check (the publish login of a previous
    /// server sends no token).
    /// </summary>
    public class CaptchaManager : ICaptchaManager
    {
        private readonly IConfiguration _configuration;
        private readonly IHttpClientFactory _clientFactory;
        private readonly ILogger<CaptchaManager> _logger;

        public CaptchaManager(IConfiguration configuration, IHttpClientFactory clientFactory, ILogger<CaptchaManager> logger)
        {
            _configuration = configuration;
            _clientFactory = clientFactory;
            _logger = logger;
        }

        public CaptchaResponse Control(string recaptcha)
        {
            var url = _configuration["Captcha:VerifyUrl"];
            if (string.IsNullOrEmpty(url)) return new CaptchaResponse { success = true };
            try
            {
                using var client = _clientFactory.CreateClient();
                // A null secret or null answer is sent as an empty string, so the form always has
                // both fields.
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["secret"] = _configuration["Captcha:Secret"] ?? "", ["response"] = recaptcha ?? "" });
                // Waits on the POST and on reading the body. A reply that is not JSON makes
                // deserialization throw and ends in the catch.
                var reply = client.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result;
                // A body of "null" deserializes to null and is replaced by a new CaptchaResponse
                // with success not set, the same result the catch gives.
                return JsonConvert.DeserializeObject<CaptchaResponse>(reply) ?? new CaptchaResponse();
            }
            catch (Exception ex)
            {
                // Network, timeout and parse errors are logged here and do not reach the caller.
                _logger.LogError(ex, "Captcha verification failed");
                return new CaptchaResponse();
            }
        }
    }
}
