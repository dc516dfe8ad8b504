/*
 * Holds an id with NameEn and NameAr and nothing else.
 */
namespace Dashboard.Dto.DataRequest;

public class DdlDto
{
    public Guid Id { get; set; }
    public string NameEn { get; set; }
    public string NameAr { get; set; }
}
