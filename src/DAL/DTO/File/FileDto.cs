/*
 * Carries a file row under plain names, with TypeName beside the numeric TypeId.
 */
namespace Dashboard.Backend.DAL.DTO.File
{
    public class FileDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Slug { get; set; }
        public string Link { get; set; }
        public string TypeName { get; set; }
        public int? TypeId { get; set; }
        public int? Status { get; set; }
        public DateTime? Date { get; set; }
    }
}
