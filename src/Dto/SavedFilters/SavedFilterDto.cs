/*
 * Holds a saved filter with its owner's UserId, name and rules string.
 */
namespace Dashboard.Dto.SavedFilters;

public class SavedFilterDto
{
    public Guid FilterId { get; set; }
    public Guid UserId { get; set; }
    public string FilterName { get; set; }
    public string FilterRules { get; set; }
}
