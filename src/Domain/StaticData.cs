/*
 * Holds process-wide static references: a fixed common control id, the service provider, two
 * strategies and the dashboard settings. All fields except the id are null until something assigns
 * them.
 */
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Microsoft.Extensions.Options;
using System;

namespace Dashboard.Backend.Domain;

public class StaticData
{
    public static readonly Guid DashboardCommonControlId = Guid.Parse("606DDD5E-1569-4140-BD7B-C1467EC3CEC8");
    public static IServiceProvider Provider;
    public static IChartBuilderStrategy ChartBuilderStrategy;
    /// <summary>
    /// FilterResolver reads this whenever it handles an advanced filter.
    /// </summary>
    public static IQueryRunnerStrategy QueryRunnerStrategy;
    public static IOptions<DashboardSettings> DashboardSettings;
}
