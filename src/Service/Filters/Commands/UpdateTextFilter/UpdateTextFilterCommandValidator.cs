/*
 * Defines FluentValidation rules for the text-filter update request. The filter must be present,
 * its names, ids and column name must be non-empty, and its filter type and column type numbers
 * are checked against the FilterTypeEnum and FilterColumnTypeEnum types.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Helpers;
using FluentValidation;

namespace Dashboard.Backend.Service.Filters.Commands.UpdateTextFilter;
public class UpdateTextFilterCommandValidator : AbstractValidator<UpdateTextFilterCommand>
{
    public UpdateTextFilterCommandValidator()
    {
        RuleFor(x => x.TextFilterDto).NotNull();
        
        // Without this guard, the nested selectors would throw on a null filter; with it, a null
        // filter fails only the NotNull rule above.
        When(x => x.TextFilterDto != null, () =>
        {
            RuleFor(x => x.TextFilterDto.NameAr).NotEmpty();
            RuleFor(x => x.TextFilterDto.NameEn).NotEmpty();
            RuleFor(x => x.TextFilterDto.FilterType)
                .Must(x => EnumHelper.IsNumberValidEnumValue<FilterTypeEnum>(x));
            RuleFor(x => x.TextFilterDto.DynamicStreamId).NotEmpty();
            RuleFor(x => x.TextFilterDto.Id).NotEmpty();
            RuleFor(x => x.TextFilterDto.ColumnName).NotEmpty();
            RuleFor(x => x.TextFilterDto.ColumnType)
                .Must(x => EnumHelper.IsNumberValidEnumValue<FilterColumnTypeEnum>(x));
        });
    }
}
