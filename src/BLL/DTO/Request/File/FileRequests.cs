/*
 * Bodies for deleting several files by id in one call and for renaming one file.
 */
namespace Dashboard.Backend.BLL.DTO.Request.File
{
    public class FileDeleteInput
    {
        public List<int> Ids { get; set; }
    }

    public class FileRenameInput
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
