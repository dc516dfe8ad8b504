/*
 * Request for the columns of an existing stream, identified by the stream's id.
 */
using Dashboard.Dto.DynamicStream;
using FluentValidation;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetColumnsByStreamId
{
    public record GetColumnsByStreamIdQuery(Guid StreamId): IRequest<List<TableColumnsDto>>
    {
        
    }
    
}
