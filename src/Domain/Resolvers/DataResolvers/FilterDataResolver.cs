/*
 * Runs a filter component's own query to fetch the data the filter offers. The item's query gets
 * its [oraclecontrolid] token filled, a runner picked by the data source executes it, and its Data
 * is returned. No filter values are applied to the text.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Dto.Database;

namespace Dashboard.Backend.Domain.Resolvers.DataResolvers;

public class FilterDataResolver : Interfaces.Resolvers.IDataResolver
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public FilterDataResolver(IQueryRunnerStrategy strategy)
    {
        _queryResolverStrategy = strategy;
    }

    public async Task<object> Resolve(GetDataResolverDto getDataResolverDto)
    {
        // Components that are not query dependent yield an empty list.
        if (!getDataResolverDto.Item.IsQueryDependent) return new List<int>();

        var query = getDataResolverDto.Item.GetQuery();

        if (getDataResolverDto.OracleControlId.HasValue) query = query.Replace("[oraclecontrolid]", getDataResolverDto.OracleControlId.Value.ToString());

        var queryResolver = _queryResolverStrategy.Create(getDataResolverDto.Item.DataSourceEnum);
        var data = await queryResolver.Run(getDataResolverDto.Item, getDataResolverDto.Filters, query, getDataResolverDto.UnitValue);
        return data.Data;
    }

    public Task<bool> ValidateQuery(IDataComponent item, List<Dto.Filters.FilterValueDto> filters, bool isArchiving, int? oracleControlId, string unitValue,
        string sortedColumn, string sortedDir, int? pageNumber, int? pageSize)
    {
        // Validation always throws NotSupportedException for this resolver.
        throw new NotSupportedException();
    }
}
