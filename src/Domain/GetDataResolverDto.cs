/*
 * Carries the inputs for one data resolution request: the data component, the user's filter
 * values, an archiving flag, an optional control id, a unit value, sorting and paging, and an
 * optional advanced filter. Each of the three constructors takes fewer inputs than the one before.
 * Whatever a constructor omits keeps its default, null for the strings and nullable ints. Only
 * AdvancedFilter can be changed after construction, because every other property has a private
 * setter.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Dto.Filters;
using Dashboard.Dto.Filters.AdvancedFilters;
using System.Collections.Generic;

namespace Dashboard.Backend.Domain
{
    public class GetDataResolverDto
    {
        public GetDataResolverDto(
            IDataComponent item, 
            List<FilterValueDto> filters, 
            bool isArchiving, 
            int? oracleControlId,
            string unitValue,
            string sortedColumn,
            string sortedDir,
            int? pageNumber,
            int? pageSize,
            AdvancedFilterDto? advancedFilter = null)
        {
            Item = item;
            Filters = filters;
            IsArchiving = isArchiving;
            OracleControlId = oracleControlId;
            UnitValue = unitValue;
            SortedColumn = sortedColumn;
            SortedDir = sortedDir;
            PageNumber = pageNumber;
            PageSize = pageSize;
            AdvancedFilter = advancedFilter;
        }

        /// <summary>
        /// Leaves SortedColumn, SortedDir, PageNumber and PageSize unset, so consumers see null
        /// sorting and paging.
        /// </summary>
        public GetDataResolverDto(
            IDataComponent item,
            List<FilterValueDto> filters,
            bool isArchiving,
            int? oracleControlId,
            string unitValue,
            AdvancedFilterDto? advancedFilter = null)
        {
            Item = item;
            Filters = filters;
            IsArchiving = isArchiving;
            OracleControlId = oracleControlId;
            UnitValue = unitValue;
            AdvancedFilter = advancedFilter;
        }

        /// <summary>
        /// Leaves UnitValue null as well as the sorting and paging fields.
        /// </summary>
        public GetDataResolverDto(
            IDataComponent item,
            List<FilterValueDto> filters,
            bool isArchiving,
            int? oracleControlId,
            AdvancedFilterDto? advancedFilter = null)
        {
            Item = item;
            Filters = filters;
            IsArchiving = isArchiving;
            OracleControlId = oracleControlId;
            AdvancedFilter = advancedFilter;
        }

        /// <summary>
        /// This is the only property with a public setter, so callers can attach or replace the
        /// advanced filter after construction.
        /// </summary>
        public AdvancedFilterDto? AdvancedFilter { get; set; }
        public IDataComponent Item { get; private set; }
        public List<FilterValueDto> Filters { get; private set; }
        public bool IsArchiving { get; private set; }
        public int? OracleControlId { get; private set; }
        public string UnitValue { get; private set; }
        public string SortedColumn { get; private set; }
        public string SortedDir { get; private set; }
        public int? PageNumber { get; private set; }
        public int? PageSize { get; private set; }
    }
}
