/*
 * GetData receives the stream repository and a query runner strategy from its caller and returns
 * untyped data asynchronously.
 */
using System.Threading.Tasks;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Strategies;

namespace Dashboard.Backend.Domain.Interfaces
{
    public interface IFilterData
    {
        Task<object> GetData(IDynamicStreamRepository dynamicStreamRepository,
            IQueryRunnerStrategy queryRunnerStrategy);
    }
}
