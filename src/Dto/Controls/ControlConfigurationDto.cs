/*
 * Wraps a control's switch settings in a single Switch property.
 */
namespace Dashboard.Dto.Controls;

public class ControlConfigurationDto
{
    public ControlConfigurationSwitchDto Switch { get; set; }
}
