/*
 * Describes a component whose query and chart configuration are stored as text and returned
 * unchanged. GetData resolves data the same way AnalysisComponent does. Validate runs the stored
 * query through the resolver's ValidateQuery and turns a false result into a validation error.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.DataResolvers;
using Dashboard.Dto.DataRequest;
using Dashboard.Dto.Filters;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.Backend.Domain.Models.Components;

public class GeneralComponent : Component, IDataComponent, IChart, IChartConfiguration, IValidation
{

    public string Query { get; set; }
    public DataSourceEnum DataSourceEnum { get; set; }
    public string GetQuery()
    {
        // Returned verbatim; unlike AnalysisComponent, no builder or [where] placeholder is added
        // here.
        return Query;
    }
    public Task<object> GetData(DataComponentRequestDto dataComponentRequestDto, IDataResolverStrategy dataResolverStrategy)
    {
        var strategy = dataResolverStrategy.Create(GetType());
        return strategy.Resolve(new(this, dataComponentRequestDto.FilterValues, false, null, null));
    }

    public bool IsQueryDependent { get; set; }
    public ChartTypeEnum ChartType { get; set; }
    public string Configuration { get; set; }
    public string GetChartConfiguration()
    {
        return Configuration;
    }

    /// <summary>
    /// Takes the resolver strategy instead of a ValidationContext, so callers must supply it. The
    /// resolver matched to this type is called with an empty filter list, a zero count and an empty
    /// string. A false result yields one error, and true yields none.
    /// </summary>
    public IEnumerable<ValidationResult> Validate(IDataResolverStrategy dataResolverStrategy)
    {
        int genarateRecordsCount = 0;

        var resolver = dataResolverStrategy.Create(GetType());
        // Result blocks the calling thread until validation finishes, and any exception surfaces
        // wrapped in an AggregateException.
        var result = resolver.ValidateQuery(this, new List<FilterValueDto> { }, false, genarateRecordsCount, "", null, null, null, null).Result;
        if (!result)
        {
            return new List<ValidationResult>()
            {
                new ValidationResult("The name of the source cannot be the same as the domain name" ) };

        }
        return new List<ValidationResult>();
    }
}
