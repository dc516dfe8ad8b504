/*
 * Free-text filter on one column with a declared column type; it has no option list, so GetData
 * returns a completed task that holds null.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Models.Filters;

public class TextFilter: Filter,IFilterData
{
    public string? ColumnName { get; set; }
    
    public FilterColumnTypeEnum ColumnType { get; set; }

    public Task<object> GetData(IDynamicStreamRepository dynamicStreamRepository, IQueryRunnerStrategy queryRunnerStrategy)
    {
        return Task.FromResult<object>(null);
    }
}
