/*
 * Builds dropdown entries from every data source that is not flagged as deleted. A source has only
 * one name, so that name fills both the Arabic and English labels.
 */
using System.Linq.Expressions;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models;
using Dashboard.Dto.DataRequest;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetDatasources
{
    public class GetDataSourcesQueryHandler : IRequestHandler<GetDataSourcesQuery, List<DdlDto>>
    {
        private readonly IRepository<DataSource> _datasourceRepository;

        public GetDataSourcesQueryHandler(IRepository<DataSource> datasourceRepository)
        {
            _datasourceRepository = datasourceRepository;
        }

        public async Task<List<DdlDto>> Handle(GetDataSourcesQuery request, CancellationToken cancellationToken)
        {
            var datasourceDb = await _datasourceRepository.FindBy(x => !x.IsDeleted);

            // No active data sources raises an exception instead of returning an empty list.
            if (datasourceDb.Count == 0)
            {
                throw new Exception("Error database");
            }

            // The Id is passed through unchanged so a selected entry can be matched back to its
            // data source.
            return datasourceDb.Select(x => new DdlDto
            {
                Id = x.Id, // حفظ الـ ID الأصلي
                NameAr = x.Name,
                NameEn = x.Name
            }).ToList();
        }
    }
}
