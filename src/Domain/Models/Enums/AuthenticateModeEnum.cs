/*
 * Two members starting at 0, so an unset value equals Database.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Enums;

public enum AuthenticateModeEnum
{
    [Description("Database")]
    Database = 0,
    [Description("ActiveDirectory")]
    ActiveDirectory = 1,
}
