/*
 * Rejects a DeleteFilterCommand whose FilterId is Guid.Empty, the default that NotEmpty treats as
 * empty.
 */
using FluentValidation;

namespace Dashboard.Backend.Service.Filters.Commands.DeleteFilter;

public class DeleteFilterCommandValidator : AbstractValidator<DeleteFilterCommand>
{
    public DeleteFilterCommandValidator()
    {
        RuleFor(x => x.FilterId).NotEmpty();
    }
}
