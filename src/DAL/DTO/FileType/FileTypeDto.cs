/*
 * Id and name of a file type, as one list entry.
 */
namespace Dashboard.Backend.DAL.DTO.FileType
{
    public class FileTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
