using System.Threading.Tasks;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.DataRequest;

namespace Dashboard.Backend.Domain.Interfaces
{
    /// <summary>
    /// GetData receives the resolver strategy per call, so one component can be read through
    /// different strategies. DataSource and DataSourceEnum are set separately.
    /// IQueryRunnerFactory.AppliesTo matches on the same enum.
    /// </summary>
    public interface IDataComponent
    {

        /// <value>
        /// The data source.
        /// </value>
        public DataSource DataSource { get; set; }
        /// <value>
        /// The data source enum.
        /// </value>
        public DataSourceEnum DataSourceEnum { get; set; }
        /// <summary>
        /// Gets the query.
        /// </summary>
        string GetQuery();
        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="dataComponentRequestDto">The data component request dto.</param>
        /// <param name="dataResolverStrategy">The data resolver strategy.</param>
        Task<object> GetData(DataComponentRequestDto dataComponentRequestDto, IDataResolverStrategy dataResolverStrategy);
        /// <value>
        ///   <c>true</c> if this instance is query dependent; otherwise, <c>false</c>.
        /// </value>
        public bool IsQueryDependent { get; set; }
    }
}
