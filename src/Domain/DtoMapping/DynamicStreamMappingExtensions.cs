/*
 * Converts a DynamicStream domain model into two DTO shapes. The summary carries only the stream's
 * own scalar fields. The details DTO adds its measures, date dimensions and dimensions as lists of
 * column fields. Both methods copy values field by field with no lookups, so a new property on the
 * model or a DTO must be added here by hand.
 */
using System.Linq;
using Dashboard.Backend.Domain.Models;
using Dashboard.Dto.DynamicStream;

namespace Dashboard.Backend.Domain.DtoMapping;

public static class DynamicStreamMappingExtensions
{
    /// <summary>
    /// Copies only the six top-level fields and touches no column collections, so this is the
    /// lightweight shape.
    /// </summary>
    public static DynamicStreamDto ToDto(this DynamicStream stream)
    {
        return new DynamicStreamDto
        {
            Id = stream.Id,
            TableName = stream.TableName,
            StreamNameAr = stream.StreamNameAr,
            StreamNameEn = stream.StreamNameEn,
            DataSourceId = stream.DataSourceId,
            TableShortName = stream.TableShortName
        };
    }

    /// <summary>
    /// A null Measures, DateDimensions or Dimensions collection becomes an empty list. A dimension
    /// with null ChildDrilldownColumns keeps DrilldownColumns null, so callers must handle both
    /// empty and null. Drill-down entries get no DrilldownColumns of their own, so the mapping goes
    /// one level deep. Each drill-down link must have its Child loaded, because its fields are read
    /// from it directly. The by-value cast needs ColumnTypeEnumDto to keep the same underlying
    /// numbers as the domain enum.
    /// </summary>
    public static DynamicStreamDetailsDto ToDetailsDto(this DynamicStream stream)
    {
        // Only dimensions and their drill-down entries set DescriptionColumnType, cast by value to
        // ColumnTypeEnumDto. Measures and date dimensions leave it unset. Each drill-down entry
        // reads its fields from the link's Child.
        return new DynamicStreamDetailsDto
        {
            Id = stream.Id,
            TableName = stream.TableName,
            StreamNameAr = stream.StreamNameAr,
            StreamNameEn = stream.StreamNameEn,
            DataSourceId = stream.DataSourceId,
            TableShortName = stream.TableShortName,
            Measures = stream.Measures?.Select(x => new ColumnFieldDto()
            {
                Id = x.Id,
                DisplayNameAr = x.DisplayNameAr,
                DisplayNameEn = x.DisplayNameEn,
                ColumnName = x.ColumnName,
                ColumnType = x.ColumnType,
                DescriptionColumnName = x.DescriptionColumnName,

            }).ToList() ?? [],
            DateDimensions = stream.DateDimensions?.Select(x => new ColumnFieldDto()
            {
                Id = x.Id,
                DisplayNameAr = x.DisplayNameAr,
                DisplayNameEn = x.DisplayNameEn,
                ColumnName = x.ColumnName,
                ColumnType = x.ColumnType,
                DescriptionColumnName = x.DescriptionColumnName,
            }).ToList() ?? [],

            Dimensions = stream.Dimensions?.Select(x => new ColumnFieldDto()
            {
                Id = x.Id,
                DisplayNameAr = x.DisplayNameAr,
                DisplayNameEn = x.DisplayNameEn,
                ColumnName = x.ColumnName,
                DescriptionColumnName = x.DescriptionColumnName,
                ColumnType = x.ColumnType,
                DescriptionColumnType = x.DescriptionColumnType is not null ? (Dto.Enums.ColumnTypeEnumDto)x.DescriptionColumnType : null,
                DrilldownColumns = x.ChildDrilldownColumns is not null ? x.ChildDrilldownColumns.Select(y => new ColumnFieldDto()
                {
                    Id = y.Child.Id,
                    DisplayNameAr = y.Child.DisplayNameAr,
                    DisplayNameEn = y.Child.DisplayNameEn,
                    ColumnName = y.Child.ColumnName,
                    ColumnType = y.Child.ColumnType,
                    DescriptionColumnName = y.Child.DescriptionColumnName,
                    DescriptionColumnType = y.Child.DescriptionColumnType is not null ? (Dto.Enums.ColumnTypeEnumDto)y.Child.DescriptionColumnType : null,
                }).ToList() : null
            }).ToList() ?? [],
        };

    }
}
