/*
 * Returns an IDataResolver chosen by a runtime Type value.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;

namespace Dashboard.Backend.Domain.Interfaces.Strategies;

public interface IDataResolverStrategy
{
    IDataResolver Create(Type type);
}
