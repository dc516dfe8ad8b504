/*
 * Chooses the first registered data resolver factory whose AppliesTo accepts a given type and
 * returns a new resolver from it. When several factories accept the type, registration order
 * decides which one is used. A type that no factory accepts throws InvalidOperationException
 * naming the type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;

namespace Dashboard.Backend.Domain.Strategies;

/// <summary>
/// this strategy resolve the final object from the factory that is resolved from the factory method
/// </summary>
public class DataResolverStrategy : IDataResolverStrategy
{
    private readonly IEnumerable<IDataResolverFactory> _resolverFactories;

    public DataResolverStrategy(IEnumerable<IDataResolverFactory> resolverFactories)
    {
        _resolverFactories = resolverFactories;
    }

    /// <summary>
    /// Matching is on a System.Type rather than an enum value, and the test is left entirely to
    /// each factory.
    /// </summary>
    public IDataResolver Create(Type type)
    {
        var factory = _resolverFactories.FirstOrDefault(factory => factory.AppliesTo(type));
        if (factory == null)
        {
            throw new InvalidOperationException($"{type} not registered");
        }
        return factory.Create();
    }
}
