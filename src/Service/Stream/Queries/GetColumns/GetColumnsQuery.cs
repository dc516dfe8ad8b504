/*
 * Request naming a table and a data source id, answered with that table's column names and types.
 */
using Dashboard.Dto.DynamicStream;
using FluentValidation;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetColumns
{
    public record GetColumnsQuery(string tableName, Guid datasource): IRequest<List<TableColumnsDto>>
    {
        
    }
    
}
