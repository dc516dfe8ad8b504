/*
 * Chooses, from all registered chart builder factories, the first one whose AppliesTo accepts a
 * chart type. It then asks that factory for a query builder or a configuration builder. When
 * several factories accept the same type, registration order decides which one is used. A type
 * that no factory accepts throws InvalidOperationException naming the type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;

namespace Dashboard.Backend.Domain.Strategies;

/// <summary>
/// this strategy resolve the final object from the factory that is resolved from the factory method
/// </summary>
public class ChartBuilderStrategy : IChartBuilderStrategy
{
    private readonly IEnumerable<IChartBuilderFactory> _chartBuilderFactories;

    public ChartBuilderStrategy(IEnumerable<IChartBuilderFactory> chartBuilderFactories)
    {
        _chartBuilderFactories = chartBuilderFactories;
    }

    public IChartQueryBuilder CreateQueryBuilder(ChartTypeEnum type)
    {
        // The factory sequence is searched again on every call, and the match is not cached
        // between the two builder methods.
        var factory = _chartBuilderFactories.FirstOrDefault(factory => factory.AppliesTo(type));
        if (factory == null)
        {
            throw new InvalidOperationException($"{type} not registered");
        }
        return factory.CreateQueryBuilder();
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder(ChartTypeEnum type)
    {
        var factory = _chartBuilderFactories.FirstOrDefault(factory => factory.AppliesTo(type));
        if (factory == null)
        {
            throw new InvalidOperationException($"{type} not registered");
        }
        return factory.CreateConfigurationBuilder();
    }
}
