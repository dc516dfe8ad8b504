/*
 * Handles the command that creates a dynamic stream. It rejects a table name the repository
 * reports as taken, copies the incoming details into a new DynamicStream entity and inserts it,
 * then sends a second command that generates filters for the new stream. Any failure from the
 * repository or the filter command propagates, and nothing here undoes an insert already made if
 * filter generation then fails.
 */
using Dashboard.Backend.Domain.DtoMapping;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Models;
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Commands.CreateStream;

public class CreateStreamHandler : IRequestHandler<CreateStreamCommand, DynamicStreamDto>
{
    private readonly IDynamicStreamRepository _dynamicStreamRepository;
    private readonly IMediator _mediator;

    public CreateStreamHandler(
        IDynamicStreamRepository dynamicStreamRepository,
        IMediator mediator)
    {
        _dynamicStreamRepository = dynamicStreamRepository;
        _mediator = mediator;
    }

    public async Task<DynamicStreamDto> Handle(CreateStreamCommand request, CancellationToken cancellationToken)
    {
        // The stream's own Id is passed along with the name; a reported match stops the command
        // before anything is written.
        var tableNameExists = await _dynamicStreamRepository.CheckTableNameExistInOtherStreams(request.stream.TableName, request.stream.Id);
        if (tableNameExists)
            throw new Exception("Table Already Exist");

        // A Guid.Empty Id on the stream or on any column is replaced with a fresh Guid, so callers
        // may leave Ids unset. A null column list becomes an empty list, and a null TableShortName
        // becomes an empty string. Only the Dimensions mapping copies DescriptionColumnType, cast
        // to the nullable FilterColumnTypeEnum.
        var newDynamicStream = new DynamicStream
        {
            Id = request.stream.Id == Guid.Empty ? Guid.NewGuid() : request.stream.Id,
            TableName = request.stream.TableName,
            StreamNameAr = request.stream.StreamNameAr,
            StreamNameEn = request.stream.StreamNameEn,
            DataSourceId = request.stream.DataSourceId,
            TableShortName = request.stream.TableShortName ?? string.Empty,
            Measures = request.stream.Measures?.Select(x => new ColumnField
            {
                Id = x.Id == Guid.Empty ? Guid.NewGuid() : x.Id,
                DisplayNameAr = x.DisplayNameAr,
                DisplayNameEn = x.DisplayNameEn,
                ColumnName = x.ColumnName,
                ColumnType = x.ColumnType,
                DescriptionColumnName = x.DescriptionColumnName,
            }).ToList() ?? new List<ColumnField>(),
            DateDimensions = request.stream.DateDimensions?.Select(x => new ColumnField
            {
                Id = x.Id == Guid.Empty ? Guid.NewGuid() : x.Id,
                DisplayNameAr = x.DisplayNameAr,
                DisplayNameEn = x.DisplayNameEn,
                ColumnName = x.ColumnName,
                ColumnType = x.ColumnType,
                DescriptionColumnName = x.DescriptionColumnName,
            }).ToList() ?? new List<ColumnField>(),
            Dimensions = request.stream.Dimensions?.Select(x => new ColumnField
            {
                Id = x.Id == Guid.Empty ? Guid.NewGuid() : x.Id,
                DisplayNameAr = x.DisplayNameAr,
                DisplayNameEn = x.DisplayNameEn,
                ColumnName = x.ColumnName,
                ColumnType = x.ColumnType,
                DescriptionColumnName = x.DescriptionColumnName,
                DescriptionColumnType = (FilterColumnTypeEnum?)x.DescriptionColumnType,
            }).ToList() ?? new List<ColumnField>(),
            IsDeleted = false
        };

        // Insert the newDynamicStream entity into the repository
        await _dynamicStreamRepository.Insert(newDynamicStream);

        // convert the new dynamic stream model to dto
        var stream = newDynamicStream.ToDto();

        // Generate dynamic stream filters
        await _mediator.Send(new Filters.Commands.GenerateFiltersFromDynamicStream.GenerateFiltersFromDynamicStreamCommand(newDynamicStream.Id));

        // The DTO was built before the filter command ran, so it reflects the entity as inserted.
        return stream;
    }
}
