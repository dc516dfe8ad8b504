/*
 * Answers a request for one control by sending two further MediatR queries with the same control
 * id and packing both results into one DTO.
 */
using Dashboard.Backend.Service.Controls.Queries.GetConrolById;
using Dashboard.Backend.Service.Controls.Queries.GetControlFilters;
using Dashboard.Dto.Controls;
using MediatR;

namespace Dashboard.Backend.Service.Controls.Queries.GetControlComponentsFilters;
public record GetControlComponentsFiltersQuery(Guid ControlId) : IRequest<GetControlComponentsFiltersDto>;
public class GetControlComponentsFiltersQueryHandler : IRequestHandler<GetControlComponentsFiltersQuery, GetControlComponentsFiltersDto>
{
    private readonly IMediator _mediator;

    /// <summary>
    /// The injected mediator routes each inner query to its own handler.
    /// </summary>
    public GetControlComponentsFiltersQueryHandler(IMediator mediator) =>
        _mediator = mediator;

    public async Task<GetControlComponentsFiltersDto> Handle(GetControlComponentsFiltersQuery request, CancellationToken cancellationToken)
    {
        var controlComponentsFilters = new GetControlComponentsFiltersDto();

        // The queries run one after the other; if this send throws, the filters query is never
        // sent.
        controlComponentsFilters.ControlComponents = await _mediator.Send(new GetControlByIdQuery(request.ControlId));
        controlComponentsFilters.ComponentFilters = await _mediator.Send(new GetControlFiltersQuery(request.ControlId));

        return controlComponentsFilters;
    }
}
