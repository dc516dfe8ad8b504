/*
 * Lists the analysis components of one stream as short summaries, newest first, using the control
 * repository's stream lookup.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Dto.AnalysisComponent;
using Dashboard.Backend.Domain.Models.Components;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Queries.GetStreamAnalysisComponents
{
    public class GetStreamAnalysisComponentsQueryHandler : IRequestHandler<GetStreamAnalysisComponentsQuery, List<AnalysisComponentDto>>
    {
        private readonly IControlRepository _controlRepository;
        public GetStreamAnalysisComponentsQueryHandler(IControlRepository controlRepository)
        {
            _controlRepository = controlRepository;
        }
        public async Task<List<AnalysisComponentDto>> Handle(GetStreamAnalysisComponentsQuery request, CancellationToken cancellationToken)
        {
            var analysisComponents = await _controlRepository.GetAnalysisComponentsByStreamId(request.streamID);
            // An empty result returns a new empty list right away and skips the sort and
            // projection.
            if (analysisComponents.Count == 0) {
                return new List<AnalysisComponentDto>();
            }
            // A missing CreatedAt sorts as DateTime.MinValue, so undated components come last. For
            // example, components created on two different days come out with the later day first,
            // followed by any undated ones.
            return analysisComponents.OrderByDescending(x => x.CreatedAt.HasValue ? x.CreatedAt.Value : DateTime.MinValue).Select(x => new AnalysisComponentDto()
            {
                Id = x.Id,
                NameEn = x.Name,
                NameAr = x.NameAr,
                ChartType = x.ChartType
            }).ToList();
        }
    }
}
