/*
 * Rejects a create-multi-select command unless its dto exists and its names, stream id, column ids
 * and column values are non-empty. Its filter type and both column type numbers must also pass
 * EnumHelper's check for their enums.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Helpers;
using FluentValidation;

namespace Dashboard.Backend.Service.Filters.Commands.CreateMultiSelectFilter;

/// <summary>
/// The rules of UpdateMultiSelectFilterCommandValidator, less the Id.
/// </summary>
public class CreateMultiSelectFilterCommandValidator : AbstractValidator<CreateMultiSelectFilterCommand>
{
    public CreateMultiSelectFilterCommandValidator()
    {
        RuleFor(x => x.MultiSelectDto).NotNull();
        RuleFor(x => x.MultiSelectDto.NameAr).NotEmpty();
        RuleFor(x => x.MultiSelectDto.NameEn).NotEmpty();
        RuleFor(x => x.MultiSelectDto.FilterType).Must(x => EnumHelper.IsNumberValidEnumValue<FilterTypeEnum>(x));
        // NotEmpty fails a Guid equal to Guid.Empty, and a string that is null, empty or only
        // whitespace.
        RuleFor(x => x.MultiSelectDto.DynamicStreamId).NotEmpty();
        RuleFor(x => x.MultiSelectDto.SourceColumnId).NotEmpty();
        RuleFor(x => x.MultiSelectDto.SourceColumnValue).NotEmpty();
        RuleFor(x => x.MultiSelectDto.TargetColumnId).NotEmpty();
        RuleFor(x => x.MultiSelectDto.TargetColumnValue).NotEmpty();
        RuleFor(x => x.MultiSelectDto.IdTargetColumnType).Must(x => EnumHelper.IsNumberValidEnumValue<FilterColumnTypeEnum>(x));
        RuleFor(x => x.MultiSelectDto.ValueTargetColumnType).Must(x => EnumHelper.IsNumberValidEnumValue<FilterColumnTypeEnum>(x));
    }
}
