/*
 * Five comparison members numbered 1 to 5; the default 0 matches none.
 */
namespace Dashboard.Backend.Domain.Models.Enums;

public enum DateConditionEnum
{
    Equal = 1,
    GreaterThan = 2,
    GreaterThanEqual = 3,
    LessThan = 4,
    LessThanEqual = 5
}
