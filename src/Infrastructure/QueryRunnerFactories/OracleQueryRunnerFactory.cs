/*
 * Supplies Oracle query runners to callers that pick a factory by data source type. AppliesTo
 * matches only DataSourceEnum.Oracle, and each Create call returns a new OracleQueryRunner that
 * shares the one logger injected here.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Infrastructure.QueryRunners;
using Microsoft.Extensions.Logging;

namespace Dashboard.Backend.Infrastructure.QueryRunnerFactories
{
    public class OracleQueryRunnerFactory : IQueryRunnerFactory
    {
        private readonly ILogger<OracleQueryRunner> _logger;

        public OracleQueryRunnerFactory(ILogger<OracleQueryRunner> logger)
        {
            _logger = logger;
        }

        public IQueryRunner Create()
        {
            return new OracleQueryRunner(_logger);
        }

        public bool AppliesTo(DataSourceEnum type)
        {
            return DataSourceEnum.Oracle == type;
        }
    }
}
