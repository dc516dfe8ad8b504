/*
 * Narrow repository contracts that take expression predicates; IUserOperationClaimRepository is
 * the one HasClaim in ContentManagementExtensions queries on every Permissions policy check.
 */
using System.Linq.Expressions;
using Dashboard.Backend.DAL.Entity;

namespace Dashboard.Backend.BLL.Interfaces.Repositories
{
    public interface IComponentRepository
    {
        Component GetDetail(int componentId);
        Component Get(Expression<Func<Component, bool>> predicate);
        Component GetComponentByParentId(int parentComponentId);
    }

    public interface IComponentTypeRepository
    {
        ComponentType Get(Expression<Func<ComponentType, bool>> predicate);
    }

    public interface IUserOperationClaimRepository
    {
        /// <summary>
        /// HasClaim only counts this list, so every matching row is loaded to get that count.
        /// </summary>
        List<UserOperationClaim> GetList(Expression<Func<UserOperationClaim, bool>> predicate = null);
    }
}
