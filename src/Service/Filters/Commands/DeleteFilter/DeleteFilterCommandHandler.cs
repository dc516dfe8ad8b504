/*
 * Handles DeleteFilterCommand by loading the filter through IFilterRepository, failing when it is
 * absent, and otherwise deleting it. Failures surface as exceptions, so the returned result always
 * reports IsSuccess as true.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.ApiResponse;
using MediatR;

namespace Dashboard.Backend.Service.Filters.Commands.DeleteFilter;

public class DeleteFilterCommandHandler : IRequestHandler<DeleteFilterCommand, BooleanDto>
{
    private readonly IFilterRepository _filterRepository;
    
    public DeleteFilterCommandHandler(IFilterRepository filterRepository)
    {
        _filterRepository = filterRepository;
    }
    
    public async Task<BooleanDto> Handle(DeleteFilterCommand request, CancellationToken cancellationToken)
    {
        Filter filter = await _filterRepository.GetById(request.FilterId);
        
        // A missing filter throws a plain Exception instead of returning IsSuccess false.
        if (filter is null) throw new Exception("Filter doesn't exist");

        filter.DynamicStream = null;
        
        await _filterRepository.Delete(filter);
        
        return new BooleanDto { IsSuccess = true };
    }
}
