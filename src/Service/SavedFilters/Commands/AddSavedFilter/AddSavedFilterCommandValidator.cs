/*
 * Rejects Guid.Empty ids, a null SavedFilter, and blank filter names or rules.
 */
using FluentValidation;

namespace Dashboard.Backend.Service.SavedFilters.Commands.AddSavedFilter
{
    public class AddSavedFilterCommandValidator : AbstractValidator<AddSavedFilterCommand>
    {
        public AddSavedFilterCommandValidator()
        {
            RuleFor(x => x.UserId).NotEmpty();
            RuleFor(x => x.SavedFilter).NotNull();
            // The guard keeps the nested rules from reading a null SavedFilter, so only the
            // NotNull failure is reported.
            When(x => x.SavedFilter != null, () =>
            {
                RuleFor(x => x.SavedFilter.ControlId).NotEmpty();
                RuleFor(x => x.SavedFilter.FilterName).NotEmpty();
                RuleFor(x => x.SavedFilter.FilterRules).NotEmpty();
            });


        }
    }
}
