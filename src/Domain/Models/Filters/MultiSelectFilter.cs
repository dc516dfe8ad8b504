/*
 * Multi-select filter whose options are distinct id and value pairs read from its stream's table.
 * GetData returns a preset StaticReturnData when one is set. Otherwise it loads the DynamicStream
 * on first use and builds a capped DISTINCT query. PopulateData then serves a cached result whose
 * stored query text matches, or runs the query through the data source's runner and caches the
 * result.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Microsoft.Extensions.DependencyInjection;
using static System.String;

namespace Dashboard.Backend.Domain.Models.Filters;

public class MultiSelectFilter : Filter, IFilterData
{
    public string SourceColumnId { get; set; }
    public string SourceColumnValue { get; set; }

    public string? TargetColumnId { get; set; }
    public string? TargetColumnValue { get; set; }


    public FilterColumnTypeEnum IdTargetColumnType { get; set; }
    public FilterColumnTypeEnum ValueTargetColumnType { get; set; }

    private readonly ICacheService _cacheService;
    
    
    /// <summary>
    /// Not mapped to the database; when it is set, GetData returns it at once and runs no query.
    /// </summary>
    [NotMapped]
    public object? StaticReturnData { get; set; }=null;

    public MultiSelectFilter()
    {
        //Caution. There is a default constructor call through deserialization
        _cacheService = StaticData.Provider.GetService<ICacheService>();
    }
    
    public async Task<object> GetData(IDynamicStreamRepository dynamicStreamRepository, IQueryRunnerStrategy queryRunnerStrategy)
    {
        if (StaticReturnData != null)
        {
            return StaticReturnData;
        }
        
        // The loaded stream is stored back on the property, so later calls and PopulateData reuse
        // it.
        var dynamicStream = DynamicStream;

        if (dynamicStream == null)
        {
            var dynStream = await dynamicStreamRepository.GetById(DynamicStreamId.Value);
            DynamicStream = dynStream;
            dynamicStream = dynStream;
        }
        
        if(DynamicStream == null)
            throw new Exception("Error loading data");
        
        // Columns are aliased a and b, sorted by the value column and cut to 100 rows; with Id and
        // Name on Sales this gives SELECT DISTINCT Id a, Name b FROM Sales ORDER BY 2 OFFSET 0
        // ROWS FETCH NEXT 100 ROWS ONLY.
        var query = $"SELECT DISTINCT {SourceColumnId} a, {SourceColumnValue} b FROM {DynamicStream.TableName} ORDER BY 2 OFFSET 0 ROWS FETCH NEXT 100 ROWS ONLY";

        var data = await PopulateData(queryRunnerStrategy, query);


        return data.Data;
    }

    private async Task<Dto.Database.QueryRunnerDto> PopulateData(IQueryRunnerStrategy queryRunnerStrategy,string query)
    {
        // With the same values the key is FilterData_Sales_Id_Name, and the entry is also grouped
        // under TableData and the table name.
        var cacheKey = $"FilterData_{DynamicStream.TableName}_{SourceColumnId}_{SourceColumnValue}";
        var expiration = TimeSpan.FromHours(StaticData.DashboardSettings.Value.slidingExpirationInHours);
        
        var cachedData = await _cacheService.GetRelatedCacheAsync<Dto.Database.QueryRunnerDto>(cacheKey,"TableData",DynamicStream.TableName);

        // A cached entry is used only when its stored Query equals the new query text.
        if (cachedData != null && cachedData.Query == query)
        {
            return cachedData;
        }

        
        var queryResolver = queryRunnerStrategy.Create(DynamicStream.DataSource.DataSourceEnum);
        
        var dataDbRet = await queryResolver.Run(DynamicStream.DataSource, new(), query, "");
        
        // The query is stamped on the result so the next lookup can pass the match check above.
        dataDbRet.Query = query;
        _cacheService.SetRelatedCacheAsync(cacheKey, dataDbRet,"TableData",DynamicStream.TableName,expiration);

        return dataDbRet;

    }
}
