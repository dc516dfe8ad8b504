/*
 * Publish workflow shapes: AddInput and ApproveInput identify an object by type and id,
 * SyncRequest names a package, and PublishList and PackageDetail wrap package data with a status
 * flag.
 */
using Dashboard.Backend.DAL.Entity;

namespace Dashboard.Backend.BLL.DTO.Request.Publish
{
    public class AddInput
    {
        public int type { get; set; }
        public int id { get; set; }
        public string note { get; set; }
    }

    public class ApproveInput
    {
        public int id { get; set; }
        public int type { get; set; }
    }

    public class SyncRequest
    {
        public int packID { get; set; }
    }

    public class PublishList
    {
        public bool status { get; set; }
        public List<PackModel> objects { get; set; }
    }

    public class PackModel
    {
        public PackModel() { }
        /// <summary>
        /// Copies the Package columns one to one; username is not set here and stays null unless
        /// the caller fills it.
        /// </summary>
        public PackModel(Package package)
        {
            id = package.PACK_ID;
            type = package.PACK_Type;
            status = package.PACK_Status;
            note = package.PACK_Note;
            date = package.PACK_CreateDate;
        }
        public int id { get; set; }
        public int type { get; set; }
        public int status { get; set; }
        public string note { get; set; }
        public DateTime? date { get; set; }
        public string username { get; set; }
    }

    public class PackageDetail
    {
        public bool status { get; set; }
        public Package package { get; set; }
    }
}
