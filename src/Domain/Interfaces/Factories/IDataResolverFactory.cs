using System;
using Dashboard.Backend.Domain.Interfaces.Resolvers;

namespace Dashboard.Backend.Domain.Interfaces.Factories
{
    /// <summary>
    /// AppliesTo matches on a CLR Type, unlike the enum-based factories here.
    /// </summary>
    public interface IDataResolverFactory
    {
        /// <summary>
        /// Creates this instance.
        /// </summary>
        IDataResolver Create();
        /// <summary>
        /// Applies to.
        /// </summary>
        /// <param name="type">The type.</param>
        bool AppliesTo(Type type);
    }
}
