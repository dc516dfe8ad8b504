/*
 * Sign-in and user-creation bodies: login carries username, password, Dil and a Recaptcha token,
 * and UserAddRequest takes a plain password with optional Type and RoleId.
 */
namespace Dashboard.Backend.BLL.DTO.Request.Auth
{
    public class UserForLoginDto
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Dil { get; set; }
        public string Recaptcha { get; set; }
    }

    public class UserAddRequest
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool UsePublish { get; set; }
        public string Pages { get; set; }
        public int? Type { get; set; }
        public int? RoleId { get; set; }
    }
}
