/*
 * Reads components, component types and user claims through a context factory: each call opens its
 * own context, queries without change tracking and disposes it before returning. No context
 * outlives a call, and returned entities are detached, so edits to them are not saved by these
 * classes. Predicates arrive as expression trees, which EF Core turns into SQL.
 */
using System.Linq.Expressions;
using Dashboard.Backend.BLL.Interfaces.Repositories;
using Dashboard.Backend.DAL.Entity;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace Dashboard.Backend.DAL.Repositories
{
    public class ComponentRepository : IComponentRepository
    {
        private readonly IDbContextFactory<CmsDbContext> _factory;

        public ComponentRepository(IDbContextFactory<CmsDbContext> factory)
        {
            _factory = factory;
        }

        /// <summary>The component with its parsed properties, its active flag and how many page components use it.</summary>
        public Component GetDetail(int componentId)
        {
            using var db = _factory.CreateDbContext();
            // Includes the type so TypeName can be set without another query.
            var component = db.Components.AsNoTracking().Include(c => c.ComponentType).FirstOrDefault(c => c.COM_ID == componentId);
            if (component == null) return null;
            // An empty or null column gives null properties; malformed JSON makes Newtonsoft throw
            // out of this method.
            component.properties = string.IsNullOrEmpty(component.COM_Properties) ? null : JsonConvert.DeserializeObject<PropertyModel>(component.COM_Properties);
            // A null status compares false, so it reads as inactive.
            component.Status = component.COM_Status > 0;
            // A second query on the same context, run before it is disposed at method end.
            component.usecount = db.PageComponents.Count(p => p.PCOM_ComponentID == componentId);
            component.TypeName = component.ComponentType?.CMT_Name;
            return component;
        }

        public Component Get(Expression<Func<Component, bool>> predicate)
        {
            using var db = _factory.CreateDbContext();
            // Without an ordering, which row comes back when several match is up to the database.
            return db.Components.AsNoTracking().Include(c => c.ComponentType).FirstOrDefault(predicate);
        }

        /// <summary>
        /// Returns a single child even when the parent has several.
        /// </summary>
        public Component GetComponentByParentId(int parentComponentId) => Get(c => c.COM_ParentID == parentComponentId);
    }

    public class ComponentTypeRepository : IComponentTypeRepository
    {
        private readonly IDbContextFactory<CmsDbContext> _factory;

        public ComponentTypeRepository(IDbContextFactory<CmsDbContext> factory)
        {
            _factory = factory;
        }

        public ComponentType Get(Expression<Func<ComponentType, bool>> predicate)
        {
            using var db = _factory.CreateDbContext();
            return db.ComponentTypes.AsNoTracking().FirstOrDefault(predicate);
        }
    }

    public class UserOperationClaimRepository : IUserOperationClaimRepository
    {
        private readonly IDbContextFactory<CmsDbContext> _factory;

        public UserOperationClaimRepository(IDbContextFactory<CmsDbContext> factory)
        {
            _factory = factory;
        }

        public List<UserOperationClaim> GetList(Expression<Func<UserOperationClaim, bool>> predicate = null)
        {
            using var db = _factory.CreateDbContext();
            var query = db.UserOperationClaims.AsNoTracking();
            // A null predicate returns every row.
            return (predicate == null ? query : query.Where(predicate)).ToList();
        }
    }
}
