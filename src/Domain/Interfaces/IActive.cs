/*
 * Lets an entity expose a readable and writable IsActive flag.
 */
namespace Dashboard.Backend.Domain.Interfaces
{
    public interface IActive
    {
        public bool IsActive { get; set; }
    }
}
