/*
 * Six aggregate kinds numbered 1 to 6, each with a Description equal to its name; the default 0
 * matches none.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Enums;

public enum AggregateEnum
{
    [Description("Sum")]
    Sum = 1,
    [Description("Count")]
    Count = 2,
    [Description("Countdistinct")]
    Countdistinct = 3,
    [Description("Avg")]
    Avg = 4,
    [Description("Min")]
    Min = 5,
    [Description("Max")]
    Max = 6,
}
