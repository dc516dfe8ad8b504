using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Dashboard.Backend.Domain.Interfaces.Repositeries
{
    /// <summary>
    /// Generic repository over one entity set. Insert, Update, Delete and DeleteAll save at once;
    /// FindByKey returns a tracked entity, so changes to it are stored by SaveChangesAsync.
    /// </summary>
    public interface IRepository<T> where T : Entity
    {
        /// <summary>
        /// When true, queries skip the model's auto-included navigations.
        /// </summary>
        bool IgnoreAutoIncludes { get; set; }

        Task<List<T>> AllAsNoTracking();

        Task<List<T>> FindBy(Expression<Func<T, bool>> predicate);

        Task<List<T>> FindBy(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> include);

        /// <summary>
        /// includes is a comma-separated list of navigation paths.
        /// </summary>
        Task<List<T>> FindBy<TKey>(Expression<Func<T, bool>> predicate, string includes, Expression<Func<T, TKey>> orderByDescending, Expression<Func<T, TKey>> orderBy);

        Task<T> FindByKey(Guid id);

        Task<T> FindByKey(Guid id, string includes);

        Task<T> FindByKey(Guid id, Expression<Func<T, object>> include);

        Task Insert(T entity);

        Task Update(T entity);

        Task Delete(Guid id);

        Task DeleteAll(List<T> entities);

        Task SaveChangesAsync();
    }
}
