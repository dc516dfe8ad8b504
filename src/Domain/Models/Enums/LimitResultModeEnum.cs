/*
 * Three members starting at 0, so an unset value equals None.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Enums;

public enum LimitResultModeEnum
{
    [Description("None")]
    None = 0,
    [Description("Top")]
    Top = 1,
    [Description("Lowest")]
    Lowest = 2
}
