/*
 * Builds the SQL text for a chart component by filling placeholders in the component's own query,
 * then either runs it or checks it. Both entry points first ask the filter resolver for a where
 * clause and a list of select substitutions. They then replace [oraclecontrolid], [where], the
 * select pairs and [oraclels]; the validation path also fills [orderby], [pagination] and the user
 * tokens. A query runner chosen by the item's data source runs or validates the finished text.
 * Every replacement works on the whole string, so any token that inserted filter text contains is
 * also replaced by a later step.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Helpers;
using Dashboard.Dto.Database;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using System.Text.RegularExpressions;

namespace Dashboard.Backend.Domain.Resolvers.DataResolvers;

public class ChartDataResolver : IDataResolver
{
    /// <summary>
    /// The sort column reaches ORDER BY only if it is made solely of letters, digits, underscores,
    /// dots, square brackets and double quotes, so any space, comma or single quote rejects it.
    /// </summary>
    private static readonly Regex SortColumnPattern = new Regex(@"^[A-Za-z0-9_\.\[\]""]+$");

    private readonly IQueryRunnerStrategy _queryResolverStrategy;
    private readonly IFilterResolver _filterResolver;
    private readonly IOptions<DashboardSettings> _appSettings;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public ChartDataResolver(IQueryRunnerStrategy strategy, IFilterResolver filterResolver, IOptions<DashboardSettings> options, IHttpContextAccessor httpContextAccessor)
    {
        _queryResolverStrategy = strategy;
        _filterResolver = filterResolver;
        _appSettings = options;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// Returns an empty list for components that are not query dependent; otherwise returns the
    /// runner's Data. Unlike ValidateQuery, this path fills no ordering, paging or user tokens.
    /// </summary>
    public async Task<object> Resolve(GetDataResolverDto getDataResolverDto)
    {
        if (!getDataResolverDto.Item.IsQueryDependent) return new List<int>();
#pragma warning disable CS0168 // Variable is declared but never used
        var (whereStatement, selectStatements, havingStatement) = await _filterResolver.Resolve((Component)getDataResolverDto.Item, getDataResolverDto.Filters, getDataResolverDto.Item.DataSourceEnum);
#pragma warning restore CS0168 // Variable is declared but never used

        var query = getDataResolverDto.Item.GetQuery();
        if (getDataResolverDto.IsArchiving) query = ApplyArchiving(query);
        if (getDataResolverDto.OracleControlId.HasValue) query = query.Replace("[oraclecontrolid]", getDataResolverDto.OracleControlId.Value.ToString());

        // A null where clause removes the [where] token here. Each select statement is
        // "placeholder;replacement": "[col];SUM(x)" turns every "[col]" into "SUM(x)". A statement
        // without ';' throws, and text after a second ';' is dropped.
        query = query.Replace("[where]", whereStatement);
        foreach (var selectStatement in selectStatements)
        {
            var select = selectStatement.Split(";");
            query = query.Replace(select[0], select[1]);
        }
        // [oraclels] is replaced only when the setting is non-empty; otherwise the token stays in
        // the query.
        if(!string.IsNullOrEmpty(_appSettings.Value.Oraclels))
        {
            query=query.Replace("[oraclels]",_appSettings.Value.Oraclels);
        }

        var queryResolver = _queryResolverStrategy.Create(getDataResolverDto.Item.DataSourceEnum);
        var data = await queryResolver.Run(getDataResolverDto.Item, getDataResolverDto.Filters, query, getDataResolverDto.UnitValue);
        return data.Data;
    }
    /// <summary>
    /// Fills the same placeholders as Resolve, then ordering, paging and the user tokens, and
    /// returns the runner's verdict. An item that is not query dependent returns true before any
    /// filter resolution.
    /// </summary>
    public async Task<bool> ValidateQuery(IDataComponent item, List<Dto.Filters.FilterValueDto> filters, bool isArchiving, int? oracleControlId, string unitValue,
    string sortedColumn, string sortedDir, int? pageNumber, int? pageSize)
    {

        if (!item.IsQueryDependent) return true;
#pragma warning disable CS0168 // Variable is declared but never used
        var (whereStatement, selectStatements, havingStatement) = await _filterResolver.Resolve((Component)item, filters, item.DataSourceEnum);

#pragma warning restore CS0168 // Variable is declared but never used

        var query = item.GetQuery();
        if (isArchiving) query = ApplyArchiving(query);
        if (oracleControlId.HasValue) query = query.Replace("[oraclecontrolid]", oracleControlId.Value.ToString());

        SetWhere(whereStatement, ref query);
        SetSelect(selectStatements, ref query);
        SetOraclels(ref query);
        SetOrdering(sortedColumn, sortedDir, ref query);
        SetPaging(pageNumber, pageSize, ref query);
        // Without an HTTP context the id falls back to Guid.Empty, and the same id fills both the
        // user and the group token.
        var userId = _httpContextAccessor?.HttpContext?.GetUserGuid() ?? Guid.Empty;
        SetCurrentUser(userId, userId, ref query);

        var queryResolver = _queryResolverStrategy.Create(item.DataSourceEnum);
        return await queryResolver.Validate(item, filters, query, unitValue);
    }
    /// <summary>
    /// A null clause leaves [where] in the text, whereas Resolve removes it.
    /// </summary>
    void SetWhere(string whereStatement, ref string query)
    {
        if (whereStatement == null) return;
        query = query.Replace("[where]", whereStatement);
    }
    void SetSelect(List<string> selectStatements, ref string query)
    {
        if (selectStatements == null) return;
        foreach (var selectStatement in selectStatements)
        {
            var select = selectStatement.Split(";");
            query = query.Replace(select[0], select[1]);
        }
    }
    void SetOraclels(ref string query)
    {
        if (!string.IsNullOrEmpty(_appSettings.Value.Oraclels))
        {
            query = query.Replace("[oraclels]", _appSettings.Value.Oraclels);
        }
    }

    /// <summary>
    /// Ordering is written only when the column passes the pattern and the direction is asc or desc
    /// in any case; otherwise [orderby] becomes "order by 1". A dotted name keeps its first two
    /// parts, so "t.col.x" becomes "t.col". For example, ("Amount", "DESC") gives " ORDER BY Amount
    /// DESC ".
    /// </summary>
    void SetOrdering(string sortedcolumn, string sortedDir, ref string query)
    {
        bool isSafeOrdering = !string.IsNullOrEmpty(sortedcolumn) && SortColumnPattern.IsMatch(sortedcolumn)
                              && (string.Equals(sortedDir, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(sortedDir, "desc", StringComparison.OrdinalIgnoreCase));
        if (!string.IsNullOrEmpty(sortedcolumn) && !string.IsNullOrEmpty(sortedDir) && isSafeOrdering)
        {
            sortedcolumn = sortedcolumn.Contains(".") ? sortedcolumn.Split(".")[0] + "." + sortedcolumn.Split(".")[1] : sortedcolumn;
            string sort = $" ORDER BY {sortedcolumn} {sortedDir} ";
            query = query.Replace("[orderby]", sort);
        }
        else
        {
            query = query.Replace("[orderby]", "order by 1");
        }

    }

    /// <summary>
    /// A missing page defaults to 1 and a missing size to 10, and the offset is size × (page − 1):
    /// page 3 of size 20 skips 40 rows. With a [pagination] token, size 0 just removes the token.
    /// Without one, the OFFSET/FETCH clause is appended to the end of the query whatever the size.
    /// </summary>
    void SetPaging(int? pageNumber, int? pageSize, ref string query)
    {
        pageNumber ??= 1;
        pageSize ??= 10;

        bool isPagedQuery = query.Contains("[pagination]");

        if (isPagedQuery)
        {
            int offSet = pageSize * (pageNumber - 1) ?? 0;
            var paginationQuery = pageSize == 0 ? "" : $" OFFSET {offSet} ROWS FETCH NEXT {pageSize} ROWS ONLY ";
            query = query.Replace("[pagination]", paginationQuery);
        }
        else
        {
            int offSet = pageSize * (pageNumber - 1) ?? 0;
            query += $" OFFSET {offSet} ROWS FETCH NEXT {pageSize} ROWS ONLY ";
        }


    }
    /// <summary>
    /// Each token is replaced by the text form of its Guid wherever it occurs.
    /// </summary>
    void SetCurrentUser(Guid userId, Guid groupUsers, ref string query)
    {
        if (query.Contains(":CurrentUser"))
            query = query.Replace(":CurrentUser", userId.ToString());
        if (query.Contains(":GroupUser"))
            query = query.Replace(":GroupUser", groupUsers.ToString());
    }
    string ApplyArchiving(string query)
    {
        return query;
    }

}
