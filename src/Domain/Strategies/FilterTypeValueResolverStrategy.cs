/*
 * Chooses the first registered filter value resolver factory that accepts a filter type and
 * returns a resolver from it. An unmatched type throws InvalidOperationException naming the type.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.Backend.Domain.Strategies;

public class FilterTypeValueResolverStrategy : IFilterTypeValueResolverStrategy
{
    private readonly IEnumerable<IFilterTypeValueResolverFactory> _resolverFactories;
    public FilterTypeValueResolverStrategy(IEnumerable<IFilterTypeValueResolverFactory> resolverFactories)
    {
        _resolverFactories = resolverFactories;
    }

    /// <summary>
    /// FilterResolver calls this once for each applied filter. The returned resolver turns the
    /// user's value into the pair of optional strings that is handed on to the query resolver.
    /// </summary>
    public IFilterTypeValueResolver Create(FilterTypeEnum type)
    {
        var factory = _resolverFactories.FirstOrDefault(factory => factory.AppliesTo(type));

        if (factory == null)
        {
            throw new InvalidOperationException($"{type} not registered");
        }

        return factory.Create();
    }
}
