using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Interfaces.Factories
{
    /// <summary>
    /// Chosen per DataSourceEnum, the enum an IDataComponent carries, so each data source kind has
    /// its own runner.
    /// </summary>
    public interface IQueryRunnerFactory
    {
        /// <summary>
        /// Creates this instance.
        /// </summary>
        IQueryRunner Create();
        /// <summary>
        /// Applies to.
        /// </summary>
        /// <param name="type">The type.</param>
        bool AppliesTo(DataSourceEnum type);
    }
}
