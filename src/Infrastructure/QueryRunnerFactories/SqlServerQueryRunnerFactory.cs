/*
 * Supplies SQL Server query runners to callers that pick a factory by data source type. AppliesTo
 * matches only DataSourceEnum.SqlServer, and each Create call returns a new SqlServerQueryRunner
 * that shares the injected logger.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Infrastructure.QueryRunners;
using Microsoft.Extensions.Logging;

namespace Dashboard.Backend.Infrastructure.QueryRunnerFactories
{
    public class SqlServerQueryRunnerFactory : IQueryRunnerFactory
    {
        private ILogger<SqlServerQueryRunner> _logger;
        public SqlServerQueryRunnerFactory(ILogger<SqlServerQueryRunner> logger)
        {
            _logger = logger;
        }
        public IQueryRunner Create()
        {
            return new SqlServerQueryRunner(_logger);
        }

        public bool AppliesTo(DataSourceEnum type)
        {
            return DataSourceEnum.SqlServer == type;
        }
    }
}
