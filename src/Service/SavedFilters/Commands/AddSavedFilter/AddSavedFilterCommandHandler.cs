/*
 * Creates a saved filter for a control. It first confirms the control exists, then builds a
 * SavedFilter from the request. It rejects the filter if that control already has one with the
 * same name, then inserts it and maps the result to a DTO. Both checks throw a plain Exception
 * before any insert happens.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.SavedFilters;
using MediatR;

namespace Dashboard.Backend.Service.SavedFilters.Commands.AddSavedFilter
{
    public class AddSavedFilterCommandHandler : IRequestHandler<AddSavedFilterCommand, SavedFilterDto>
    {
        private readonly IControlRepository _controlRepository;
        private readonly IRepository<SavedFilter> _savedTableFilterRepository;

        public AddSavedFilterCommandHandler(IControlRepository controlRepository, IRepository<SavedFilter> savedTableFilterRepository)
        {
            _controlRepository = controlRepository;
            _savedTableFilterRepository = savedTableFilterRepository;
        }

        public async Task<SavedFilterDto> Handle(AddSavedFilterCommand request, CancellationToken cancellationToken)
        {
            Control? control = await _controlRepository.GetById(request.SavedFilter.ControlId, false);
            if (control is null)
            {
                throw new Exception("Error control was not found");
            }


            var newFilter = new SavedFilter()
            {
                UserId = request.UserId,
                ControlId = request.SavedFilter.ControlId,
                FilterName = request.SavedFilter.FilterName,
                FilterRules = request.SavedFilter.FilterRules,
                IsAdvancedFilter = request.SavedFilter.IsAdvancedFilter,
                IsPrivate = request.SavedFilter.IsPrivate
            };

            // Names must be unique per control across all users and both filter modes: if user A
            // already saved "Open" on control C, user B cannot add "Open" to C, even as a private
            // or advanced filter.
            var savedFilters = await _savedTableFilterRepository
                             .FindBy(x => x.ControlId == newFilter.ControlId && x.FilterName == newFilter.FilterName);

            if (savedFilters.Count > 0)
            {
                throw new Exception("Filter name must be unique");
            }

            await _savedTableFilterRepository.Insert(newFilter);

            // This handler never sets Id, so FilterId is whatever the entity holds after Insert;
            // IsPrivate and IsAdvancedFilter are not copied into the DTO.
            return new SavedFilterDto
            {
                FilterId = newFilter.Id,
                FilterName = newFilter.FilterName,
                FilterRules = newFilter.FilterRules,
                UserId = newFilter.UserId
            };
        }

    }
}
