namespace Dashboard.Backend.Domain.Models.Enums;

/// <summary>
/// Only 9 and 16 exist; other integers cast here match no member.
/// </summary>
public enum ControlTypeEnum
{
    Dashboard = 9,
    Template = 16
}
