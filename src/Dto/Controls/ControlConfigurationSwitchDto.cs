using Dashboard.Backend.Domain.Models.Controls;

namespace Dashboard.Dto.Controls;

/// <summary>
/// Same shape as ControlSwitchConfigurationData, which is read into it through JSON.
/// </summary>
public class ControlConfigurationSwitchDto
{
    public bool IsEnabled { get; set; }
    public ControlSwitchTypeEnum Type { get; set; }
    public List<ControlSwitchConfigurationOption> Options { get; set; }
}
