/*
 * Lists the saved filters on one control that the user may see, in the requested simple or
 * advanced mode, mapped to DTOs.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.SavedFilters;
using MediatR;

namespace Dashboard.Backend.Service.SavedFilters.Queries.GetSavedTableFilter
{
    public class GetSavedFilterQueryHandler : IRequestHandler<GetSavedFilterQuery, List<SavedFilterDto>>
    {
        private readonly IRepository<SavedFilter> _savedTableFilterRepository;

        public GetSavedFilterQueryHandler(IRepository<SavedFilter> savedTableFilterRepository)
        {
            _savedTableFilterRepository = savedTableFilterRepository;
        }

        public async Task<List<SavedFilterDto>> Handle(GetSavedFilterQuery request, CancellationToken cancellationToken)
        {

            // The user sees public filters from any user plus their own private ones: user A sees
            // B's public filter on control C but not B's private one.
            var filters = await _savedTableFilterRepository
                .FindBy(x => x.ControlId == request.ControlId && (!x.IsPrivate || x.UserId == request.UserId) && x.IsAdvancedFilter == request.IsAdvancedFilter);

            if (filters.Count == 0)
            {
                return [];
            }

            // The DTO drops IsPrivate, IsAdvancedFilter and ControlId, keeping only id, owner,
            // name and rules.
            return filters.Select(x => new SavedFilterDto
            {
                FilterId = x.Id,
                UserId = x.UserId,
                FilterName = x.FilterName,
                FilterRules = x.FilterRules
            }).ToList();
        }

    }
}
