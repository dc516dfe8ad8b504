namespace Dashboard.Backend.Domain.Models.Enums;

/// <summary>
/// Only 9, 16 and 17 exist; other integers cast here match no member.
/// </summary>
public enum ControlTypeEnum
{
    Dashboard = 9,
    Template = 16,
    Trigger = 17
}
