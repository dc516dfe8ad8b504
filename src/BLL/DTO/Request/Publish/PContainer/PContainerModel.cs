/*
 * Publish-side wrapper for a container row: it copies id, page and status, keeps the entity as
 * SqlScript.Scalars returns it, and uses SqlScript to emit insert and delete scripts from it.
 */
using Dashboard.Backend.BLL.DTO.Config;
using Entities.Dtos;
using ContainerEntity = Dashboard.Backend.DAL.Entity.Container;

namespace Dashboard.Backend.BLL.DTO.Request.Publish.PContainer
{
    public class PContainerModel
    {
        public PContainerModel() { }
        public PContainerModel(ContainerEntity container)
        {
            Id = container.CON_ID;
            PageId = container.CON_PageID;
            // A null CON_Status becomes 0, so Status always holds a number.
            Status = container.CON_Status ?? 0;
            Container = SqlScript.Scalars(container);
        }
        public int Id { get; set; }
        public int PageId { get; set; }
        public int Status { get; set; }
        public bool IsPublishPackage { get; set; }
        public ContainerEntity Container { get; set; }

        public static string InsertScriptFromContainerModel(PContainerModel model, BaseConfig config) => SqlScript.Insert(model.Container);

        public static string DeleteQueryCON_CONTAINER(int id) => SqlScript.Delete<ContainerEntity>(id);
    }
}
