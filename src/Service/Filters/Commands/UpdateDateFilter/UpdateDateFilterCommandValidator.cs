/*
 * Validates an UpdateDateFilterCommand with FluentValidation by checking its DateModel: the names,
 * stream and filter ids, and column name must be non-empty, three numeric fields must pass
 * EnumHelper checks against their enums, and any default day offset must be positive.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Helpers;
using FluentValidation;

namespace Dashboard.Backend.Service.Filters.Commands.UpdateDateFilter;

public class UpdateDateFilterCommandValidator : AbstractValidator<UpdateDateFilterCommand>
{
    public UpdateDateFilterCommandValidator()
    {
        RuleFor(x => x.DateModel).NotNull();
        RuleFor(x => x.DateModel.NameAr).NotEmpty();
        RuleFor(x => x.DateModel.NameEn).NotEmpty();
        RuleFor(x => x.DateModel.FilterType).Must(x => EnumHelper.IsNumberValidEnumValue<FilterTypeEnum>(x));
        RuleFor(x => x.DateModel.DynamicStreamId).NotEmpty();
        RuleFor(x => x.DateModel.Id).NotEmpty();
        RuleFor(x => x.DateModel.ColumnName).NotEmpty();
        RuleFor(x => x.DateModel.DateFilterCondition).Must(x => EnumHelper.IsNumberValidEnumValue<DateConditionEnum>(x));
        RuleFor(x => x.DateModel.DateFilterType).Must(x => EnumHelper.IsNumberValidEnumValue<DateTypeEnum>(x));
        // A missing offset passes, 0 or -3 fail, and 7 passes.
        RuleFor(x => x.DateModel.DefaultSubtractDays).Must(x => x == null || x > 0);
    }
}
