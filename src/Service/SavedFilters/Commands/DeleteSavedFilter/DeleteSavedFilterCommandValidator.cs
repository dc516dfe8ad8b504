/*
 * Requires both the user id and the filter id to differ from Guid.Empty.
 */
using FluentValidation;

namespace Dashboard.Backend.Service.SavedFilters.Commands.DeleteSavedFilter
{
    public class DeleteSavedFilterCommandValidator : AbstractValidator<DeleteSavedFilterCommand>
    {
        public DeleteSavedFilterCommandValidator()
        {
            RuleFor(x => x.UserId).NotEmpty();
            RuleFor(x => x.Id).NotEmpty();
        }

    }
}
