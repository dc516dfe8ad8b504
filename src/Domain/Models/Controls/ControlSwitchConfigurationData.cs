/*
 * Holds a control's switch settings: an enable flag, a switch type and the selectable options,
 * each with an integer Value and labels in Key and KeyAr.
 */
using System.Text.Json.Serialization;

namespace Dashboard.Backend.Domain.Models.Controls;

public class ControlSwitchConfigurationData
{
    public bool IsEnabled { get; set; }

    
    public ControlSwitchTypeEnum Type { get; set; }
    /// <summary>
    /// Starts empty, so Control.GetModes uses TempConfiguration until at least one option is added.
    /// </summary>
    public List<ControlSwitchConfigurationOption> Options { get; set; } = new List<ControlSwitchConfigurationOption>();

}

public class ControlSwitchConfigurationOption
{
    public int Value { get; set; }
    public string Key { get; set; }
    public string KeyAr { get; set; }
}
