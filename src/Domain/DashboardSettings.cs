/*
 * Groups dashboard options: caching is off by default, the default schema is "dashboard", and the
 * remaining values start unset.
 */
namespace Dashboard.Backend.Domain;

public class DashboardSettings
{
    public bool AllowCaching { get; set; } = false;
    public string DefaultSchema { get; set; } = "dashboard";
    public int slidingExpirationInHours { get; set; }
    public string ColorSet1 { get; set; }
    public string Oraclels { get; set; }
}
