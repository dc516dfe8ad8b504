/*
 * Asks to save filter rules, held as a string, for a control, with advanced and private flags.
 */
namespace Dashboard.Dto.SavedFilters;

public class NewSavedFilterDto
{
    public Guid ControlId { get; set; }
    public string FilterName { get; set; }
    public string FilterRules { get; set; }
    public bool IsAdvancedFilter { get; set; }
    public bool IsPrivate { get; set; }
}
