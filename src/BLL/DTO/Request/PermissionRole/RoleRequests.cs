/*
 * Role bodies: a name and a list of claim ids, with the edit form adding the role Id.
 */
namespace Dashboard.Backend.BLL.DTO.Request.PermissionRole
{
    public class AddRoleRequest
    {
        public string Name { get; set; }
        public List<int> Claims { get; set; }
    }

    public class EditRoleRequest : AddRoleRequest
    {
        public int Id { get; set; }
    }
}
