/*
 * Two members starting at 0, so an unset value equals Default.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Enums;

public enum TopOptionModeEnum
{
    [Description("Default")]
    Default = 0,
    [Description("OldMode")]
    OldMode = 1
}
