/*
 * Three members starting at 0, so an unset value equals None.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Enums;

public enum DateTypeEnum
{
    [Description("None")]
    None = 0,
    [Description("StartDate")]
    StartDate = 1,
    [Description("EndDate")]
    EndDate = 2
}
