/*
 * Parameterless MediatR request whose handler returns a list of DdlDto items.
 */
using Dashboard.Dto.DataRequest;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetDatasources;

public record GetDataSourcesQuery:IRequest<List<DdlDto>>;
