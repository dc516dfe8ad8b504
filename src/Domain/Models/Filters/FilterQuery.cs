/*
 * Stored SQL query that feeds a filter from a DataSource; as an IDataComponent it hands itself to
 * a data resolver and exposes its raw Query text.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Models.Widgets;
using Dashboard.Dto.DataRequest;
using Dashboard.Dto.Filters.AdvancedFilters;
using Newtonsoft.Json;


namespace Dashboard.Backend.Domain.Models.Filters;

public class FilterQuery : Entity, IDataComponent
{
    public string Name { get; set; }
    public string? Query { get; set; }
    public string? QueryCondition { get; set; }
    public DataSourceEnum DataSourceEnum { get; set; }
    public string SelectKeyword { get; set; }
    public string FilterColumn { get; set; }
    public bool IsQueryDependent { get; set; }
    public DataSource DataSource { get; set; }

    public async Task<object> GetData(DataComponentRequestDto dataComponentRequestDto, IDataResolverStrategy dataResolverStrategy)
    {
        // The resolver is chosen by the runtime type, so the strategy keys off whatever
        // FilterQuery type is actually in hand.
        var dataResolver = dataResolverStrategy.Create(GetType());

        // Passes the request's filter values and its Oracle control id; the third argument is
        // always false here.
        return await dataResolver.Resolve(new GetDataResolverDto(this, dataComponentRequestDto.FilterValues,false,dataComponentRequestDto.OracleControlId));
    }

    string IDataComponent.GetQuery()
    {
        // This can return null, since Query is nullable.
        return this.Query;
    }
}
