/*
 * Describes a dashboard with names in both languages, a code, an active flag, a control type, a
 * switch configuration and audit fields, and owns its list of dashboard components.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Models.Dashboards;

public class DashBoardEntity : Entity, IActive, IHasCreationMetaData
{
    // Dashboard Title
    public string Name { get; set; }
    // Dashboard Title
    public string NameAr { get; set; }

    //Dashboard code
    public string Code { get; set; }

    //Dashboard Active Status
    public bool IsActive { get; set; }

    public ControlTypeEnum ControlType { get; set; }

    public string? TempConfiguration { get; set; }
    /// <summary>
    /// Declared nullable but initialized to an empty instance, so it is null only when explicitly
    /// set or loaded that way. It has the same shape that Control reads in GetModes.
    /// </summary>
    public ControlSwitchConfigurationData? Configuration { get; set; } = new();
    public Guid CreatedBy { get; set; }
    public DateTime? CreateDate { get; set; }


    public Guid? UpdatedBy { get; set; }
    public DateTime? UpdatedAt { get; set; }

    // Dashboard Components
    public List<DashboardComponent> DashboardComponents { get; set; }
}
