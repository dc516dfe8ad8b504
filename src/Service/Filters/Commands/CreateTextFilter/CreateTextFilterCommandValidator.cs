/*
 * FluentValidation rules for CreateTextFilterCommand that check the nested text filter DTO before
 * the command is handled: both localized names, the stream id and the column name must be
 * non-empty.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Helpers;
using Dashboard.Dto.Enums;
using FluentValidation;

namespace Dashboard.Backend.Service.Filters.Commands.CreateTextFilter;

public class CreateTextFilterCommandValidator : AbstractValidator<CreateTextFilterCommand>
{
    public CreateTextFilterCommandValidator()
    {
        RuleFor(x => x.TextFilterDto).NotNull();
        RuleFor(x => x.TextFilterDto.NameAr).NotEmpty();
        RuleFor(x => x.TextFilterDto.NameEn).NotEmpty();
        // FilterType and ColumnType are numbers, so each is checked through EnumHelper against its
        // own enum type instead of with NotEmpty.
        RuleFor(x => x.TextFilterDto.FilterType).Must(x => EnumHelper.IsNumberValidEnumValue<FilterTypeEnum>(x));
        RuleFor(x => x.TextFilterDto.DynamicStreamId).NotEmpty();
        RuleFor(x => x.TextFilterDto.ColumnName).NotEmpty();
        RuleFor(x => x.TextFilterDto.ColumnType).Must(x => EnumHelper.IsNumberValidEnumValue<FilterColumnTypeEnum>(x));
    }
}
