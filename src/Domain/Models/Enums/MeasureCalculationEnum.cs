/*
 * Four calculations numbered 1 to 4, without Description attributes.
 */
namespace Dashboard.Backend.Domain.Models.Enums;

public enum MeasureCalculationEnum
{
    Count = 1, 
    Avg = 2,
    Sum = 3, 
    CountDistinct = 4
}
