/*
 * Applies an edited stream definition in a fixed order. It first rejects a table name that another
 * stream already uses. It then deletes the stored column fields and drilldown children that the
 * request no longer lists. Next it replaces the stream with an entity rebuilt entirely from the
 * request. Finally it maps that entity to a DTO and sends a
 * GenerateFiltersFromDynamicStreamCommand for the same id through the mediator. Column fields
 * belong to the stream when its id appears as their MeasureId, DateDimensionId or DimensionId, and
 * their drilldown children are loaded with them.
 */
using Dashboard.Backend.Domain.DtoMapping;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Service.Filters.Commands.GenerateFiltersFromDynamicStream;
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Commands.UpdateStream
{

    public class UpdateStreamCommandHandler : IRequestHandler<UpdateStreamCommand, DynamicStreamDto>
    {
        private readonly IRepository<ColumnField> _columnFieldRepository;
        private readonly IRepository<DrilldownColumnField> _drilldownColumnFieldRepository;
        private readonly IDynamicStreamRepository _dynamicStreamRepository;
        private readonly IMediator _mediator;

        public UpdateStreamCommandHandler(
            IDynamicStreamRepository dynamicStreamRepository,
            IRepository<ColumnField> columnFieldRepository,
            IRepository<DrilldownColumnField> drilldownColumnFieldRepository,
            IMediator mediator)
        {
            _dynamicStreamRepository = dynamicStreamRepository;
            _columnFieldRepository = columnFieldRepository;
            _drilldownColumnFieldRepository = drilldownColumnFieldRepository;
            _mediator = mediator;
        }
        public async Task<DynamicStreamDto> Handle(UpdateStreamCommand request, CancellationToken cancellationToken)
        {
            var oldDynamicStream = await _dynamicStreamRepository.GetByIdNoTracking(request.stream.Id);
            // The current stream's id is excluded, so keeping its own table name passes; this
            // check runs before any deletion, so a clash leaves stored fields untouched.
            var tableNameExists = await _dynamicStreamRepository.CheckTableNameExistInOtherStreams(request.stream.TableName, request.stream.Id);
            if (tableNameExists)
                throw new Exception("Table Already Exist");
            // Delete Column Fields
            var columnFields = await _columnFieldRepository
                 .FindBy(x => x.MeasureId == request.stream.Id || x.DateDimensionId == request.stream.Id || x.DimensionId == request.stream.Id,
                         x => x.ChildDrilldownColumns);

            // Materialised once because the list feeds both the column deletion and the drilldown
            // child search below.
            var allColumnFields = columnFields.ToList();

            // A stored field is deleted only when its id appears in none of the three request
            // lists, e.g. stored A, B, C with request measures A and dimensions C deletes only B.
            var deletedColumnFields = allColumnFields
                .Where(x =>
                !request.stream.Measures.Any(y => y.Id == x.Id) &&
                !request.stream.DateDimensions.Any(y => y.Id == x.Id) &&
                !request.stream.Dimensions.Any(y => y.Id == x.Id)).ToList();

            // Any failure while deleting is rethrown as a single generic message, and the original
            // exception is not attached.
            try
            {
                await _columnFieldRepository.DeleteAll(deletedColumnFields);
            }
            catch (Exception)
            {
                throw new Exception("Can't Delete Used Column");
            }
            // Delete Child Column Fields

            var allChildFields = allColumnFields.SelectMany(x => x.ChildDrilldownColumns);

            // Dimensions with null DrilldownColumns count as having none, so all of their stored
            // children become candidates for deletion.
            var allRequestChildFields = request.stream.Dimensions
                                                      .SelectMany(x => x.DrilldownColumns ?? new List<ColumnFieldDto>())
                                                      .Select(x => x.Id);

            // Child rows are kept only when their Id matches a drilldown id in the request; the id
            // query is lazy and runs again for each child checked.
            var deletedChildFields = allChildFields
                                              .Where(x => allRequestChildFields.Contains(x.Id) == false)
                                              .ToList();

            await _drilldownColumnFieldRepository.DeleteAll(deletedChildFields);

            // The entity is built from the request alone, so its three column lists replace the
            // stored ones. Drilldown children are created with an empty Id and point at the
            // requested column through ChildId.
            var newDynamicStream = new DynamicStream
            {
                Id = request.stream.Id,
                TableName = request.stream.TableName,
                StreamNameAr = request.stream.StreamNameAr,
                StreamNameEn = request.stream.StreamNameEn,
                DataSourceId = request.stream.DataSourceId,
                TableShortName=request.stream.TableShortName,
                Measures = request.stream.Measures.Select(x => new ColumnField()
                {
                    Id = x.Id,
                    DisplayNameAr = x.DisplayNameAr,
                    DisplayNameEn = x.DisplayNameEn,
                    ColumnName = x.ColumnName,
                    ColumnType = x.ColumnType,
                    DescriptionColumnName = x.DescriptionColumnName,
                }).ToList(),
                DateDimensions = request.stream.DateDimensions.Select(x => new ColumnField()
                {
                    Id = x.Id,
                    DisplayNameAr = x.DisplayNameAr,
                    DisplayNameEn = x.DisplayNameEn,
                    ColumnName = x.ColumnName,
                    ColumnType = x.ColumnType,
                    DescriptionColumnName = x.DescriptionColumnName,
                }).ToList(),
                Dimensions = request.stream.Dimensions.Select(x => new ColumnField()
                {
                    Id = x.Id,
                    DisplayNameAr = x.DisplayNameAr,
                    DisplayNameEn = x.DisplayNameEn,
                    ColumnName = x.ColumnName,
                    ColumnType = x.ColumnType,
                    DescriptionColumnType = (Domain.Models.Enums.FilterColumnTypeEnum?)x.DescriptionColumnType,
                    DescriptionColumnName = x.DescriptionColumnName,
                    ChildDrilldownColumns = x.DrilldownColumns?.Select(y =>
                        new DrilldownColumnField()
                        {
                            Id = Guid.Empty,
                            ChildId = y.Id
                        }).ToList()
                }).ToList(),
                IsDeleted = false
            };

            // Runs after both deletions, so the saved stream only holds fields that still exist in
            // the request.
            await _dynamicStreamRepository.Update(newDynamicStream);

            // The DTO is taken from the entity just saved, and filter generation is sent
            // afterwards for the same stream id.
            var stream = newDynamicStream.ToDto();
            await _mediator.Send(new GenerateFiltersFromDynamicStreamCommand(newDynamicStream.Id));
            return stream;

        }
    }
}
