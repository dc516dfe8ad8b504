/*
 * Date filter that supplies its own default value as a list holding one row with one date string,
 * formatted dd-MMM-yyyy from the local clock.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Models.Filters;

public class DateFilter : Filter,IFilterData
{
    public string? ColumnName { get; set; }
    public DateConditionEnum DateCondition { get; set; }
    public DateTypeEnum DateType { get; set; }
    public int? DefaultSubtractDays { get; set; }

    public Task<object> GetData(IDynamicStreamRepository dynamicStreamRepository, IQueryRunnerStrategy queryRunnerStrategy)
    {
        
        // With no day offset, the default depends on DateType: StartDate goes back 44 months from
        // now and EndDate is today.
        if (!DefaultSubtractDays.HasValue)
        {
            switch (DateType)
            {
                case DateTypeEnum.StartDate:
                    return Task.FromResult<object>(new List<string[]> { new[] { DateTime.Now.AddMonths(-44).ToString("dd-MMM-yyyy") } });
                case DateTypeEnum.EndDate:
                    return Task.FromResult<object>(new List<string[]> { new[] { DateTime.Now.AddMonths(0).ToString("dd-MMM-yyyy") } });
                default:
                    // Neither a start nor an end date and no days to subtract: no default date.
                    return Task.FromResult<object>(new List<string[]>());
            }
        }
        
        // Otherwise the date is today minus DefaultSubtractDays, so 7 gives the date one week ago;
        // the count is negated before AddDays, so a negative count gives a date in the future.
        return Task.FromResult<object>(new List<string[]> { new[] { DateTime.Now.AddDays(DefaultSubtractDays.Value*-1).ToString("dd-MMM-yyyy") } });
        
        
    }

    
}
