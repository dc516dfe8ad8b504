/*
 * User and claim shapes for the auth and user managers; Pages is one string rather than a list,
 * and each ClaimDto has a nullable Status.
 */
namespace Dashboard.Backend.BLL.DTO.Dashboard.Auth
{
    public class UserDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public bool UsePublish { get; set; }
        public string Pages { get; set; }
        public int? Type { get; set; }
        public int? RoleId { get; set; }
        public List<ClaimDto> Claims { get; set; }
    }

    public class ClaimDto
    {
        public int Id { get; set; }
        public int? Status { get; set; }
        public string Name { get; set; }
    }
}
