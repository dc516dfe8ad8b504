/*
 * Answers the minimal stream query by loading the stream with the requested id from the dynamic
 * stream repository and mapping it with ToDto rather than ToDetailsDto. When the repository
 * returns null, the handler throws a plain Exception, so callers never receive a null DTO.
 */
using Dashboard.Backend.Domain.DtoMapping;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetStreamMinimal;

public class GetStreamMinimalQueryHandler : IRequestHandler<GetStreamMinimalQuery, DynamicStreamDto>
{
    private readonly IDynamicStreamRepository _dynamicStreamRepository;

    public GetStreamMinimalQueryHandler(IDynamicStreamRepository dynamicStreamRepository)
    {
        _dynamicStreamRepository = dynamicStreamRepository;
    }

    public async Task<DynamicStreamDto> Handle(GetStreamMinimalQuery request, CancellationToken cancellationToken)
    {
        var stream=await _dynamicStreamRepository.GetById(request.Id);

        if (stream == null)
        {
            throw new Exception("This Stream not found");
        }
        return stream.ToDto();
    }
}
