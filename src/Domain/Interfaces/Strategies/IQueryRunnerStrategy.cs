/*
 * Returns the IQueryRunner chosen for a given DataSourceEnum value.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Interfaces.Strategies;

public interface IQueryRunnerStrategy
{
    IQueryRunner Create(DataSourceEnum type);
}
