/*
 * Lists a saved stream's columns. The stream is read without change tracking, and its own table
 * name and data source replace request parameters. After that, it follows the same steps as the
 * table-name column query: check the name, build a no-row SELECT, run it through the runner for
 * the source's kind, and map each name/type pair to a DTO.
 */
using System.Text.RegularExpressions;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Helpers;
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetColumnsByStreamId
{
    public class GetColumnsByStreamIdQueryHandler : IRequestHandler<GetColumnsByStreamIdQuery, List<TableColumnsDto>>
    {
        private readonly IQueryRunnerStrategy _queryRunnerStrategy;
        private readonly IDynamicStreamRepository _dynamicStreamRepository;

        public GetColumnsByStreamIdQueryHandler(IQueryRunnerStrategy queryRunnerStrategy, IDynamicStreamRepository dynamicStreamRepository)
        {
            _queryRunnerStrategy = queryRunnerStrategy;
            _dynamicStreamRepository = dynamicStreamRepository;
        }

        public async Task<List<TableColumnsDto>> Handle(GetColumnsByStreamIdQuery request, CancellationToken cancellationToken)
        {
            // The read must populate the stream's DataSource, because its kind and connection
            // string are dereferenced below without a null check.
            var streamRet = await _dynamicStreamRepository.GetByIdNoTracking(request.StreamId);
            if (streamRet == null)
            {
                throw new Exception("Stream doesn't exist");
            }

            // This is the same pattern as the table-name query. A null or empty stored name
            // passes, while a name with a space or a semicolon throws.
            if (streamRet.TableName != null && !Regex.IsMatch(streamRet.TableName, @"^[\w.\[\]""#$@]*$"))
            {
                throw new Exception("Invalid table name");
            }
            
            var queryRunner = _queryRunnerStrategy.Create(streamRet.DataSource.DataSourceEnum); 
            // The condition 1<>1 makes the query return its column shape with zero rows.
            var query = $"SELECT * FROM {streamRet.TableName} WHERE 1<>1";
            var colRet = await queryRunner.GetColumns(query, streamRet.DataSource.ConnectionString);

            // Item1 becomes the column name, and Item2 is converted through ToColumnTypeEnum.
            return colRet.Select(x => new TableColumnsDto
            {
                ColumnType = x.Item2.ToColumnTypeEnum(),
                ColumnName = x.Item1
            }).ToList();
        }
    }
}
