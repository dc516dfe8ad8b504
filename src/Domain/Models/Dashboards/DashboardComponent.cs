/*
 * Join entity that places a Component on a dashboard by both ids, with an optional switch
 * configuration string and the filters attached to that placement.
 */
using Dashboard.Backend.Domain.Models.Components;

namespace Dashboard.Backend.Domain.Models.Dashboards
{
    public class DashboardComponent : Entity
    {
        public Guid DashboardId { get; set; }
        public Guid ComponentId { get; set; }
        public string? SwitchConfiguration { get; set; }
        public Component Component { get; set; }
        public DashBoardEntity Dashboard { get; set; }
        public List<DashboardComponentFilter> DashboardComponentFilters { get; set; }
    }
}
