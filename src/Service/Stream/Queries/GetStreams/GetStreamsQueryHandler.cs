/*
 * Lists streams by fetching them through the repository's AllStreamsOnlyMinimal and mapping each
 * one with ToDto, keeping the repository's order. A null collection from the repository is
 * reported as a database error exception, while an empty collection simply yields an empty list.
 */
using Dashboard.Backend.Domain.DtoMapping;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetStreams;

public class GetStreamsQueryHandler : IRequestHandler<GetStreamsQuery, List<DynamicStreamDto>>
{
    private readonly IDynamicStreamRepository _dynamicStreamRepository;

    public GetStreamsQueryHandler(IDynamicStreamRepository dynamicStreamRepository)
    {
        _dynamicStreamRepository = dynamicStreamRepository;
    }

    public async Task<List<DynamicStreamDto>> Handle(GetStreamsQuery request, CancellationToken cancellationToken)
    {

        var streams=await _dynamicStreamRepository.AllStreamsOnlyMinimal();
        if (streams == null)
        {
            throw new Exception("Error database");
        }

        return streams.Select(x => x.ToDto()).ToList();
    }
}
