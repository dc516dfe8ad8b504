/*
 * Lists the columns of a table in a chosen data source. It loads the data source by id and checks
 * the table name against a character pattern. It then gets a query runner for that source's kind
 * and hands it a SELECT that reads the table's shape but returns no rows. Each name/type pair the
 * runner returns becomes a column DTO.
 */
using System.Text.RegularExpressions;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Helpers;
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetColumns
{
    public class GetColumnsQueryHandler: IRequestHandler<GetColumnsQuery, List<TableColumnsDto>>
    {
        private readonly IRepository<DataSource> _dataSourceRepository;
        private readonly IQueryRunnerStrategy _queryRunnerStrategy;

        public GetColumnsQueryHandler(IRepository<DataSource> dataSourceRepository, IQueryRunnerStrategy queryRunnerStrategy)
        {
            _dataSourceRepository = dataSourceRepository;
            _queryRunnerStrategy = queryRunnerStrategy;
        }

        public async Task<List<TableColumnsDto>> Handle(GetColumnsQuery request, CancellationToken cancellationToken)
        {

            var dbRet = await _dataSourceRepository.FindByKey(request.datasource);
            if (dbRet == null)
            {
                throw new Exception("Error loading data");
            }

            // A null name skips this check, and an empty name passes because the pattern accepts
            // zero characters. Only word characters, dots, brackets, double quotes, #, $ and @ are
            // allowed, so [dbo].[Orders] passes but a name containing a space or a semicolon
            // throws.
            if (request.tableName != null && !Regex.IsMatch(request.tableName, @"^[\w.\[\]""#$@]*$"))
            {
                throw new Exception("Invalid table name");
            }
            
            // The runner is chosen by the data source's kind, so the same query text runs on
            // whichever engine that source uses.
            var queryRunner = _queryRunnerStrategy.Create(dbRet.DataSourceEnum); 
            // The table name is pasted directly into the SQL, which is why the check above runs
            // first. The condition 1<>1 is never true, so only the column metadata comes back.
            var query = $"SELECT * FROM {request.tableName} WHERE 1<>1";
            var colRet = await queryRunner.GetColumns(query, dbRet.ConnectionString);


            // Item1 is taken as the column name, and Item2 is converted to the column-type enum.
            return colRet.Select(x => new TableColumnsDto
            {
                ColumnType = x.Item2.ToColumnTypeEnum(),
                ColumnName = x.Item1
            }).ToList();
        }
    }
}
