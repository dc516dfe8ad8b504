/*
 * Validates GenerateFiltersFromDynamicStreamCommand by requiring a DynamicStreamId that is not
 * empty; this validator checks no other property of the command.
 */
using FluentValidation;

namespace Dashboard.Backend.Service.Filters.Commands.GenerateFiltersFromDynamicStream;

public class GenerateFiltersFromDynamicStreamCommandValidator : AbstractValidator<GenerateFiltersFromDynamicStreamCommand>
{
    public GenerateFiltersFromDynamicStreamCommandValidator()
    {
        RuleFor(x => x.DynamicStreamId).NotEmpty();
    }
}
