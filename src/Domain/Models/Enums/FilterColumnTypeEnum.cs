/*
 * Three column kinds numbered 1 to 3; the default 0 matches none.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Enums;

public enum FilterColumnTypeEnum
{
    [Description("Text")]
    Text = 1, 
    [Description("Number")]
    Number = 2, 
    [Description("Date")]
    Date = 3
}
