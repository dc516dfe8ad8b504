/*
 * Holds a token string and the DateTime at which it expires.
 */
namespace Dashboard.Backend
{
    public class AccessToken
    {
        public string Token { get; set; }
        public DateTime Expiration { get; set; }
    }
}
