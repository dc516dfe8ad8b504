/*
 * Wraps a single Guid so it travels as a named property.
 */
namespace Dashboard.Dto.ApiResponse;

public class GuidDto
{
    public Guid Guid { get; set; }
}
