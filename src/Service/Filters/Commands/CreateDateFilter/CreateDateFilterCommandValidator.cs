/*
 * Validates the command that creates a date filter, using FluentValidation. The date model must be
 * present, and its names, stream id and column name must not be empty. Its three enum-coded fields
 * must be defined values of their enums.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Helpers;
using FluentValidation;

namespace Dashboard.Backend.Service.Filters.Commands.CreateDateFilter;

public class CreateDateFilterCommandValidator : AbstractValidator<CreateDateFilterCommand>
{
    public CreateDateFilterCommandValidator()
    {
        RuleFor(x => x.DateModel).NotNull();
        RuleFor(x => x.DateModel.NameAr).NotEmpty();
        RuleFor(x => x.DateModel.NameEn).NotEmpty();
        RuleFor(x => x.DateModel.FilterType).Must(x => EnumHelper.IsNumberValidEnumValue<FilterTypeEnum>(x));
        RuleFor(x => x.DateModel.DynamicStreamId).NotEmpty();
        RuleFor(x => x.DateModel.ColumnName).NotEmpty();
        RuleFor(x => x.DateModel.DateFilterCondition)
            .Must(x => EnumHelper.IsNumberValidEnumValue<DateConditionEnum>(x));
        RuleFor(x => x.DateModel.DateFilterType).Must(x => EnumHelper.IsNumberValidEnumValue<DateTypeEnum>(x));
        // Null means no default; any set value must be zero or more, so 0 passes and -1 fails.
        RuleFor(x => x.DateModel.DefaultSubtractDays).Must(x => x == null || x.Value >= 0);
    }
}
