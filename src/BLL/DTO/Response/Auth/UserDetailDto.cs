/*
 * User detail for reading and editing a user; unlike UserDto it carries claims as bare ids and
 * includes a Password field.
 */
namespace Dashboard.Backend.BLL.DTO.Response.Auth
{
    public class UserDetailDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool UsePublish { get; set; }
        public string Pages { get; set; }
        public int? Type { get; set; }
        public int? RoleId { get; set; }
        public List<int> Claims { get; set; }
    }
}
