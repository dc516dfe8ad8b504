/*
 * Nine filter kinds numbered 1 to 9. The last three have Descriptions containing a space, such as
 * "New Text", unlike their member names.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Enums;

public enum FilterTypeEnum
{
    [Description("Date")]
    Date = 1,
    [Description("Text")]
    Text = 2,
    [Description("Multi")]
    Multi = 3,
    [Description("Select")]
    Select = 4,
    [Description("Drill")]
    Drill = 5,
    [Description("MultiHavingRange")]
    MultiHavingRange = 6,
    [Description("New Text")]
    NewText = 7,
    [Description("New Date")]
    NewDate = 8,
    [Description("New Multi")]
    NewMulti = 9
}
