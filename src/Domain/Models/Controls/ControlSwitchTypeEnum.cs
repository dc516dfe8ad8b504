/*
 * Two members numbered from 1, so the default 0 names no member.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Controls;

public enum ControlSwitchTypeEnum
{
    [Description("Measures")]
    Measures = 1,
    [Description("SwitchComponent")]
    SwitchComponent = 2,
}
