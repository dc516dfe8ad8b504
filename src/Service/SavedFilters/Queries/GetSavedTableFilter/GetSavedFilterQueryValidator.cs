/*
 * Requires the control id and user id to differ from Guid.Empty; IsAdvancedFilter is not checked.
 */
using FluentValidation;

namespace Dashboard.Backend.Service.SavedFilters.Queries.GetSavedTableFilter
{
    public class GetSavedFilterQueryValidator : AbstractValidator<GetSavedFilterQuery>
    {
        public GetSavedFilterQueryValidator()
        {
            RuleFor(x => x.ControlId).NotEmpty();
            RuleFor(x => x.UserId).NotEmpty();
        }

    }
}
