/*
 * Pairs a string Id with an integer Index inside a DrillDownControlItem.
 */
namespace Dashboard.Dto.DataRequest;

public class DrillDownControlItemFilter
{
    public string Id { get; set; }
    public int Index { get; set; }
}
