/*
 * Issues an access token for a user from their numeric id and email.
 */
namespace Dashboard.Backend.Infrastructure.Security.Jwt;

public interface ITokenHelper
{
    Task<AccessToken> CreateToken(int userId, string userEmail);
}
