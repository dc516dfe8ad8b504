/*
 * Holds two integer values, BusinessUser and Supervidsor.
 */
namespace Dashboard.Backend.Domain;

public class RoleObj
{
    public int BusinessUser { set; get; }
    public int Supervidsor { set; get; }
}
