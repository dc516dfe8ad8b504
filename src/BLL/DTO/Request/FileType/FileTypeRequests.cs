/*
 * File type bodies: Id and Name for folder create or edit, and a lowercase id alone for deletion.
 */
namespace Dashboard.Backend.BLL.DTO.Request.FileType
{
    public class FileTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class FileTypeDeleteRequest
    {
        public int id { get; set; }
    }
}
