/*
 * Issues signed bearer tokens from the "TokenOptions" configuration section. The constructor binds
 * those settings once. CreateToken adds the user's id and email, looks up the user's page list
 * through IUserService, signs with HMAC-SHA512 and returns the token with its expiry.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.Infrastructure.Security.Jwt;
using Microsoft.IdentityModel.Tokens;

namespace Dashboard.Backend.BLL.Security.Jwt
{
    /// <summary>Settings of the "TokenOptions" section.</summary>
    public class TokenOptions
    {
        public string Issuer { get; set; }
        public string Audience { get; set; }
        public string SecurityKey { get; set; }
        /// <summary>
        /// Token lifetime in minutes; 480 (eight hours) applies when configuration leaves it unset.
        /// </summary>
        public int AccessTokenExpiration { get; set; } = 480;

        /// <summary>
        /// Built afresh on each read from the UTF-8 bytes of SecurityKey.
        /// </summary>
        public SymmetricSecurityKey SigningKey => new(Encoding.UTF8.GetBytes(SecurityKey));
    }

    /// <summary>
    /// Signs the bearer token: claims "id", "email" and one "Pages" claim per page the user is
    /// limited to. No name claim is issued, since the dashboard reads the name as a GUID.
    /// </summary>
    public class JwtTokenHelper : ITokenHelper
    {
        private readonly TokenOptions _options;
        private readonly IUserService _userService;

        public JwtTokenHelper(IConfiguration configuration, IUserService userService)
        {
            _options = configuration.GetSection("TokenOptions").Get<TokenOptions>();
            _userService = userService;
        }

        public Task<AccessToken> CreateToken(int userId, string userEmail)
        {
            var claims = new List<Claim> { new("id", userId.ToString()), new("email", userEmail ?? "") };
            // Data is null when no user is found, which leaves pages null, so no Pages claims are
            // added.
            var pages = _userService.GetById(userId).Data?.USR_Pages;
            // For example, "A, B,,C" yields three claims, A, B and C, because entries are trimmed
            // and empty ones dropped.
            if (!string.IsNullOrWhiteSpace(pages))
                claims.AddRange(pages.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(p => new Claim("Pages", p)));
            // Both the token's expiry and the returned Expiration use this local-time value.
            var expiration = DateTime.Now.AddMinutes(_options.AccessTokenExpiration);
            var jwt = new JwtSecurityToken(_options.Issuer, _options.Audience, claims, DateTime.Now, expiration,
                new SigningCredentials(_options.SigningKey, SecurityAlgorithms.HmacSha512Signature));
            // All work here is synchronous, so the result is wrapped in a completed task.
            return Task.FromResult(new AccessToken { Token = new JwtSecurityTokenHandler().WriteToken(jwt), Expiration = expiration });
        }
    }
}
