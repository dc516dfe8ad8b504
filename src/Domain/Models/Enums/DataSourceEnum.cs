/*
 * Two members, 1 and 2; the default 0 matches neither.
 */
namespace Dashboard.Backend.Domain.Models.Enums;

public enum DataSourceEnum
{
    SqlServer = 1, 
    Oracle = 2
}
