/*
 * Async data access for filters: lookup by one id, by a list of ids or by stream, bulk insert, and
 * delete, plus reads of component and control filter links. GetFilterByIds loads the related
 * dynamic stream only when loadDynamicStream is true. The two ControlFilter lookups take filter
 * ids together with a second Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Filters;

namespace Dashboard.Backend.Domain.Interfaces.Repositeries
{
    public interface IFilterRepository
    {
        Task<Filter> GetById(Guid filterId);

        Task<List<Filter>> GetFiltersByStreamId(Guid streamId);

        Task InsertRange(List<Filter> filters);

        Task Delete(Filter value);

        Task<List<ComponentFilter>> GetComponentFilters(Guid componentId);

        Task<List<ControlFilter>> GetControlFilters(Guid controlId);

        Task<ControlFilter> GetControlFilterByComponentAndControlId(Guid filterId, Guid id);

        Task<List<ControlFilter>> GetControlFiltersByControlId(List<Guid> filterIds, Guid id);

        Task<List<Filter>> GetFilterByIds(List<Guid> filterIds, bool loadDynamicStream = false);
    }
}
