/*
 * Answers the stream-details query by loading the stream with the requested id from the dynamic
 * stream repository and mapping it with ToDetailsDto. When the repository returns null, the
 * handler throws a plain Exception, so callers get an error rather than a null DTO and must catch
 * it to tell a missing stream apart.
 */
using Dashboard.Backend.Domain.DtoMapping;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetStreamDetails;

public class GetStreamsDetailsQueryHandler: IRequestHandler<GetStreamsDetailsQuery, DynamicStreamDetailsDto>
{
    private readonly IDynamicStreamRepository _dynamicStreamRepository;

    public GetStreamsDetailsQueryHandler(IDynamicStreamRepository dynamicStreamRepository)
    {
        _dynamicStreamRepository = dynamicStreamRepository;
    }

    public async Task<DynamicStreamDetailsDto> Handle(GetStreamsDetailsQuery request, CancellationToken cancellationToken)
    {
        var stream=await _dynamicStreamRepository.GetById(request.Id);

        if (stream == null)
        {
            throw new Exception("This Stream not found");
        }
        return stream.ToDetailsDto();
    }
}
