/*
 * Builds the WHERE text, the SELECT additions and the HAVING text for a component from the filter
 * values a user supplies. The filter definitions come from the component, or else from its
 * control. On-the-run filters are built from the values themselves. When neither the component nor
 * the control defines any filter, the definitions are loaded by id. An optional advanced filter's
 * SQL is rewritten for the data source and goes first. Each matched filter then gets a value
 * resolver and a query resolver chosen by its FilterType through the two strategies. The
 * conditions they produce are joined with AND.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Filters;
using Dashboard.Dto.Filters.AdvancedFilters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Dashboard.Backend.Domain.Resolvers;

public class FilterResolver : IFilterResolver
{
    private readonly IFilterTypeValueResolverStrategy _filterTypeValueResolverStrategy;
    private readonly IFilterTypeQueryResolverStrategy _filterTypeQueryResolverStrategy;

    private readonly IControlRepository _controlRepository;
    private readonly IFilterRepository _filterRepository;

    public FilterResolver(IFilterTypeValueResolverStrategy filterTypeValueResolverStrategy, 
                          IFilterTypeQueryResolverStrategy filterTypeQueryResolverStrategy,
                          IControlRepository controlRepository,
                          IFilterRepository filterRepository)
    {
        _filterTypeValueResolverStrategy = filterTypeValueResolverStrategy;
        _filterTypeQueryResolverStrategy = filterTypeQueryResolverStrategy;
        _controlRepository = controlRepository;
        _filterRepository = filterRepository;
    }

    public async Task<(string, List<string>, string)> Resolve(Component component, List<FilterValueDto> filtersValues, DataSourceEnum dataSource, AdvancedFilterDto? advancedFilter = null)
    {
        filtersValues ??= [];
        var allFilters = await GetAllFilters(component);
        // Keeps only the defined filters that have a user value with the same id. It is empty when
        // no values were sent or no filters are defined.
        var selectedFiltersDetails = allFilters?.Where(filterDetails =>
            filtersValues != null && filtersValues.Count > 0 && 
            filtersValues.Any(x =>
                x.Id == filterDetails?.Filter?.Id))?.ToList() ?? new List<FilterDetailsDataDto>();
        selectedFiltersDetails?.AddRange(GenerateOnTheRunFilters(filtersValues));
        // A null from GetAllFilters means no component or control filters exist. In that case the
        // values not already matched are looked up in the filter repository by id.
        if (allFilters == null)
            selectedFiltersDetails?.AddRange(await GenerateDynamicStreamFilters(filtersValues.Where(x => !selectedFiltersDetails.Any(y => y.Filter.Id == x.Id))));
        string where = "";
        string having = "";
        List<string> select = new();
        if (advancedFilter is not null)
        {
            // Needs StaticData.QueryRunnerStrategy to be assigned, because it supplies the
            // data-source-specific text for empty-string checks.
            var queryRunner = StaticData.QueryRunnerStrategy.Create(dataSource);
            string regexPattern = @"TO_CHAR\(([^)]+)\)";

            // Replacement using regex to extract the desired part for 'TO_CHAR'
            string afterTreatTimestamp = Regex.Replace(advancedFilter.Sql, regexPattern, match => match.Groups[1].Value);

            // Strips TO_CHAR wrappers, so "TO_CHAR(col) = 'x'" becomes "col = 'x'". It then
            // replaces IS EMPTY and IS NOT EMPTY, ignoring case. At this point where is still
            // empty, so the advanced SQL becomes the start of the clause.
            string result = afterTreatTimestamp
                .Replace("IS EMPTY", queryRunner.StringEmptyValue(true), StringComparison.OrdinalIgnoreCase)
                .Replace("IS NOT EMPTY", queryRunner.StringEmptyValue(false), StringComparison.OrdinalIgnoreCase);
            where += where == "" ? result : " AND " + result + " ";
        }
        foreach (var filterDto in selectedFiltersDetails ?? [])
        {
            GenerateInitialWhereStatement(component, filtersValues, dataSource, filterDto, select,
                out _, ref where, ref having);
        }

        where = string.IsNullOrWhiteSpace(where) ? " 1=1 " : where;
        // The tuple's HAVING part is null rather than blank when no filter produced a HAVING
        // condition.
        having = string.IsNullOrWhiteSpace(having) ? null : having;

        return (where, select, having);
    }

    /// <summary>
    /// Appends one filter's condition to where and its HAVING text to having. It returns false only
    /// when a WHERE condition was added. It returns true when the filter was skipped: no user
    /// value, a filter query with a blank condition, or a blank resolved condition.
    /// </summary>
    private bool GenerateInitialWhereStatement(Component component, List<FilterValueDto> filtersValues, DataSourceEnum dataSource, FilterDetailsDataDto filterDto, 
        List<string> select,out (string?, string?) keysAndValues, ref string where, ref string having)
    {
        var userFilterDto = filtersValues.FirstOrDefault(f => f.Id == filterDto.Filter.Id);
        if (userFilterDto == null)
        {
            keysAndValues = (null, null);
            return true;
        }
        if (filterDto.FilterQuery != null && string.IsNullOrWhiteSpace(filterDto.FilterQuery.QueryCondition))
        {
            keysAndValues = (null, null);
            return true;
        }

        var filterTypeValueResolver = _filterTypeValueResolverStrategy.Create(filterDto.Filter.FilterType);
        var filterTypeQueryResolver = _filterTypeQueryResolverStrategy.Create(filterDto.Filter.FilterType);

        keysAndValues = filterTypeValueResolver.Resolve(userFilterDto);
        // The resolved tuple is passed with its second item before its first.
        var tempWhere = filterTypeQueryResolver.Resolve(filterDto, keysAndValues.Item2, keysAndValues.Item1, dataSource);
        // HAVING text is appended before the blank-WHERE check, so a filter can add HAVING text
        // even when it adds no WHERE condition.
        having += filterTypeQueryResolver.ResolveHaving(filterDto, filtersValues);

        if (string.IsNullOrEmpty(tempWhere.Trim()))
            return true;

        where += (where == "" ? tempWhere : " AND " + tempWhere + " ");
        // Each select entry has the form " keyword;second-item ".
        if (!string.IsNullOrWhiteSpace(filterDto.FilterQuery?.SelectKeyword))
            select.Add($" {filterDto.FilterQuery.SelectKeyword};{keysAndValues.Item2} ");
        where = CheckAlarmListAndWaveList(component, keysAndValues, filterDto, userFilterDto, where);

        return false;
    }

    /// <summary>
    /// Handles Select filters whose resolved second item is blank. It substitutes the first
    /// selected key and value into the filter's QueryCondition. Single quotes are doubled, so the
    /// key a'b becomes a''b inside "col = '[key]'". It is reached only after a condition was
    /// already appended, so the added text is always joined with AND.
    /// </summary>
    private string CheckAlarmListAndWaveList(Component component, (string?, string?) keysAndValues, FilterDetailsDataDto filtersDetail, FilterValueDto filterValueDto, string where)
    {
        if (string.IsNullOrWhiteSpace(keysAndValues.Item2) == true && filtersDetail.Filter.FilterType == FilterTypeEnum.Select)
        {
            // When the first selected pair has a blank value, where is returned unchanged.
            if (string.IsNullOrWhiteSpace(filterValueDto?.SelectKeyValue?.FirstOrDefault().Value))
            {
                return where;
            }

            var originalString = filtersDetail.FilterQuery.QueryCondition
                .Replace("[value]", filterValueDto.SelectKeyValue[0].Value.Replace("'", "''"))
                .Replace("[key]", filterValueDto.SelectKeyValue[0].Key?.Replace("'", "''"));

            return where + (where == "" ? originalString : $" AND {originalString} ");
        }
        return where;
    }

    /// <summary>
    /// Component-level filters take priority. Control-level filters are used only when the
    /// component has none. Null means neither exists, which Resolve uses as its signal to load
    /// filters by id.
    /// </summary>
    private async Task<IEnumerable<FilterDetailsDataDto>> GetAllFilters(Component component)
    {
        Control control = await _controlRepository.GetById(component.ControlId, false);
        var componentFilters = await control.GetComponentFilters(component.Id, _filterRepository) ?? [];
        var controlFilters = await control.GetControlFilters(_filterRepository) ?? [];
        if (componentFilters.Any())
        {
            return componentFilters.Select(componentFilter =>
                new FilterDetailsDataDto(componentFilter.FilterQuery, componentFilter.Filter));
        }
        if (controlFilters.Any())
        {
            return controlFilters.Select(controlFilter =>
                new FilterDetailsDataDto(controlFilter.FilterQuery, controlFilter.Filter));
        }
        return null;
    }
    /// <summary>
    /// Turns each value flagged IsOnTheRunFilter into a TextFilter with the same id and the value's
    /// column name and type. FilterQuery is left null, so the blank-condition skip never applies to
    /// it.
    /// </summary>
    private List<FilterDetailsDataDto> GenerateOnTheRunFilters(List<FilterValueDto> FilterValues)
    {

        var onTheRunFilters = FilterValues.Where(x => x.IsOnTheRunFilter).ToList();
        if (onTheRunFilters.Count == 0)
        {
            return [];
        }
        List<FilterDetailsDataDto> filters = [];
        onTheRunFilters.ForEach( x =>
        {
            FilterDetailsDataDto filterDetailsDataDto = new FilterDetailsDataDto(null, null);
            switch (x.Type)
            {
                // Casting the DTO enum means the match depends on both enums sharing this numeric
                // value. Any other on-the-run type throws NotImplementedException.
                case (FilterTypeEnum)FilterTypeEnumDto.OnTheRunCheckBoxFilter:
                    filterDetailsDataDto.Filter = new TextFilter
                    {
                        Id = x.Id,
                        ColumnType = x.OnTheRunColumnType,
                        ColumnName = x.OnTheRunColumnName,
                        FilterType = FilterTypeEnum.NewText,
                    };
                    break;
                default:
                    throw new NotImplementedException("On the run filter type is not handled");
            }
            filters.Add(filterDetailsDataDto);
        });
        return filters;
    }

    /// <summary>
    /// Wraps each filter found by id with a null FilterQuery. Ids with no stored filter are simply
    /// dropped.
    /// </summary>
    private async Task<List<FilterDetailsDataDto>> GenerateDynamicStreamFilters(IEnumerable<FilterValueDto> FilterValues)
    {
        var filters = await _filterRepository.GetFilterByIds(FilterValues.Select(x => x.Id).ToList(), false);
        if (filters.Count == 0)
        {
            return [];
        }

        return filters.Select(x => new FilterDetailsDataDto(null, x)).ToList();
    }
}
