using System.Collections.Generic;
using System.Threading.Tasks;
using Dashboard.Dto.Filters;

namespace Dashboard.Backend.Domain.Interfaces.Resolvers
{
    public interface IDataResolver
    {
        /// <summary>
        /// Resolves the specified get data resolver dto.
        /// </summary>
        /// <param name="getDataResolverDto">The get data resolver dto.</param>
        Task<object> Resolve(GetDataResolverDto getDataResolverDto);

        /// <summary>
        /// Takes paging and sorting inputs. pageNumber and pageSize are nullable, so a request
        /// without paging passes null.
        /// </summary>
        Task<bool> ValidateQuery(IDataComponent item, List<FilterValueDto> filters, bool isArchiving, int? oracleControlId,
            string unitValue, string sortedColumn, string sortedDir, int? pageNumber, int? pageSize);
    }
}
