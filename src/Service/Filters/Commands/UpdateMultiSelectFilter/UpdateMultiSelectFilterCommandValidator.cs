/*
 * Checks an update request for a multi-select filter using FluentValidation rules set up in the
 * constructor. The payload must be present, its names, identifiers and column values non-empty,
 * and its three type numbers accepted by EnumHelper.
 */
using Dashboard.Dto.Enums;
using Dashboard.Dto.Filters;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Helpers;
using FluentValidation;
namespace Dashboard.Backend.Service.Filters.Commands.UpdateMultiSelectFilter
{
    public class UpdateMultiSelectFilterCommandValidator : AbstractValidator<UpdateMultiSelectFilterCommand>
    {
        public UpdateMultiSelectFilterCommandValidator()
        {

            RuleFor(x => x.MultiSelectDto).NotNull();
            RuleFor(x => x.MultiSelectDto.NameAr).NotEmpty();
            RuleFor(x => x.MultiSelectDto.NameEn).NotEmpty();
            // Passes only when EnumHelper accepts the number as a FilterTypeEnum value.
            RuleFor(x => x.MultiSelectDto.FilterType)
         .Must(x => EnumHelper.IsNumberValidEnumValue<FilterTypeEnum>(x));

            RuleFor(x => x.MultiSelectDto.DynamicStreamId).NotEmpty();
            RuleFor(x => x.MultiSelectDto.Id).NotEmpty();
            RuleFor(x => x.MultiSelectDto.SourceColumnId).NotEmpty();
            RuleFor(x => x.MultiSelectDto.SourceColumnValue).NotEmpty();
            RuleFor(x => x.MultiSelectDto.TargetColumnId).NotEmpty();
            RuleFor(x => x.MultiSelectDto.TargetColumnValue).NotEmpty();
            // Both target column types are checked against FilterColumnTypeEnum, not against
            // FilterTypeEnum.
            RuleFor(x => x.MultiSelectDto.IdTargetColumnType)
            .Must(x => EnumHelper.IsNumberValidEnumValue<FilterColumnTypeEnum>(x));
            RuleFor(x => x.MultiSelectDto.ValueTargetColumnType)
                .Must(x => EnumHelper.IsNumberValidEnumValue<FilterColumnTypeEnum>(x));
        }
    }
}
