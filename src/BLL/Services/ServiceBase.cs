using Dashboard.Backend.BLL.Constant;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.DAL;
using Microsoft.EntityFrameworkCore;

namespace Dashboard.Backend.BLL.Services
{
    /// <summary>
    /// Each operation opens its own short-lived context, so one service instance can be used from
    /// several threads at once (some controllers keep services in static fields and fire calls
    /// without awaiting them).
    /// </summary>
    public abstract class ServiceBase
    {
        protected readonly IDbContextFactory<CmsDbContext> Factory;

        protected ServiceBase(IDbContextFactory<CmsDbContext> factory)
        {
            Factory = factory;
        }

        protected static ServiceResult<T> Ok<T>(T data) => new() { Success = true, Message = Messages.Success, Data = data };

        protected static ServiceResult<T> Found<T>(T data) where T : class =>
            data == null ? new ServiceResult<T> { Message = Messages.ContentNotFound } : Ok(data);

        protected List<T> Query<T>(Func<IQueryable<T>, IQueryable<T>> query = null) where T : class
        {
            using var db = Factory.CreateDbContext();
            IQueryable<T> set = db.Set<T>();
            return (query == null ? set : query(set)).ToList();
        }

        /// <summary>Adds, updates or deletes this one row (never its navigations); an added row gets its identity back.</summary>
        protected ServiceResult<T> Save<T>(T entity, EntityState state) where T : class
        {
            try
            {
                using var db = Factory.CreateDbContext();
                db.Entry(entity).State = state;
                db.SaveChanges();
                return Ok(entity);
            }
            catch (DbUpdateException ex)
            {
                return new ServiceResult<T> { Message = ex.InnerException?.Message ?? ex.Message };
            }
        }
    }
}
