/*
 * Pairs a Value and a Controlid string with a list of Id and Index filters.
 */
namespace Dashboard.Dto.DataRequest;

public class DrillDownControlItem
{
    public string Value { get; set; }
    public string Controlid { get; set; }
    public List<DrillDownControlItemFilter> Filter { get; set; }
}
