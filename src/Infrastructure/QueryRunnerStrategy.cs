/*
 * Picks the query runner for a data source type from the injected factories.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Infrastructure;

public class QueryRunnerStrategy:IQueryRunnerStrategy
{
    private readonly IEnumerable<IQueryRunnerFactory> _queryResolverFactories;
    
    public QueryRunnerStrategy(IEnumerable<IQueryRunnerFactory> queryResolverFactories)
    {
        _queryResolverFactories = queryResolverFactories;
    }
    
    public IQueryRunner Create(DataSourceEnum type)
    {
       // The first factory whose AppliesTo accepts the type wins, so injection order decides
       // between overlapping factories.
       var factory = _queryResolverFactories.FirstOrDefault(factory => factory.AppliesTo(type));
       if (factory == null)
       {
           throw new InvalidOperationException($"{type} not registered");
       }

       return factory.Create();
    }
}
