/*
 * MediatR request carrying a table name and data source Guid, answered with a list of column
 * suggestions.
 */
using Dashboard.Dto.DynamicStream;
using MediatR;
using System;
using System.Collections.Generic;

namespace Dashboard.Backend.Service.Stream.Queries.GetTableSuggegtions
{
    public record GetTableSuggestionsQuery(
      string TableName,
      Guid Datasource)
      : IRequest<List<TableColumnSuggestionDto>>;
}
