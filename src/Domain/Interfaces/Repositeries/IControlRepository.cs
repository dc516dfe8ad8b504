/*
 * Async data access for controls and the components they hold: listing, lookup by id, marking a
 * control inactive, and typed component lookups. Every component lookup by id takes both the
 * component id and the control id. GetById loads components only when loadComponents is true.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Widgets;

namespace Dashboard.Backend.Domain.Interfaces.Repositeries
{
    public interface IControlRepository
    {
        Task<List<Control>> All();

        Task<List<Control>> GetControls();

        Task<Control> GetById(Guid id, bool loadComponents = false);

        Task<Component> GetComponentById(Guid componentId, Guid controlId);

        Task<bool> SetControlAsInActive(Guid controlId);

        Task<AnalysisComponent> GetAnalysisComponentById(Guid componentId, Guid controlId);

        Task<List<AnalysisComponent>> GetAnalysisComponentsByStreamId(Guid requestStreamId);

        Task<WidgetComponent> GetWidgetComponentById(Guid componentId, Guid controlId);
    }
}
