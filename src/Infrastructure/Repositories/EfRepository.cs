/*
 * Serves every read through Query, which applies IgnoreAutoIncludes and, when given, a
 * comma-separated list of include paths. The read then filters, orders or looks up by Id. Each
 * write method saves at once.
 */
using Dashboard.Backend.Domain;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Dashboard.Backend.Infrastructure.Repositories;

/// <summary>
/// Generic repository on its own context instance, so entities it returns are tracked only here.
/// </summary>
public class EfRepository<T>(EfDashboardDbContext context) : IRepository<T> where T : Entity
{
    private EfDashboardDbContext Context { get; set; } = context;

    /// <summary>
    /// This is read on every query build, so setting it changes all later reads on this instance;
    /// Delete does not go through Query.
    /// </summary>
    public bool IgnoreAutoIncludes { get; set; }

    private IQueryable<T> Query()
    {
        return IgnoreAutoIncludes ? Context.Set<T>().IgnoreAutoIncludes() : Context.Set<T>();
    }

    private IQueryable<T> Query(string includes)
    {
        var query = Query();
        // For example, "Controls, Controls.Items , " gives two Include calls: empty pieces are
        // dropped and spaces are trimmed. A null string throws.
        foreach (var include in includes.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            query = query.Include(include);
        }

        return query;
    }

    /// <summary>
    /// Results are untracked, so edits to them are not saved by a later SaveChangesAsync here.
    /// </summary>
    public async Task<List<T>> AllAsNoTracking()
    {
        return await Query().AsNoTracking().ToListAsync();
    }

    public async Task<List<T>> FindBy(Expression<Func<T, bool>> predicate)
    {
        return await Query().Where(predicate).ToListAsync();
    }

    public async Task<List<T>> FindBy(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> include)
    {
        return await Query().Include(include).Where(predicate).ToListAsync();
    }

    public async Task<List<T>> FindBy<TKey>(Expression<Func<T, bool>> predicate, string includes, Expression<Func<T, TKey>> orderByDescending, Expression<Func<T, TKey>> orderBy)
    {
        var query = Query(includes).Where(predicate);
        // If both orderings are given, the later OrderBy replaces the descending one, so results
        // come ascending; with neither, the database decides the order.
        if (orderByDescending != null) query = query.OrderByDescending(orderByDescending);
        if (orderBy != null) query = query.OrderBy(orderBy);

        return await query.ToListAsync();
    }

    public async Task<T?> FindByKey(Guid id)
    {
        // Returns null when no row has the id; a found entity is tracked by this context.
        return await Query().FirstOrDefaultAsync(x => x.Id == id);
    }

    public async Task<T?> FindByKey(Guid id, string includes)
    {
        return await Query(includes).FirstOrDefaultAsync(x => x.Id == id);
    }

    public async Task<T?> FindByKey(Guid id, Expression<Func<T, object>> include)
    {
        return await Query().Include(include).FirstOrDefaultAsync(x => x.Id == id);
    }

    public async Task Insert(T entity)
    {
        await Context.Set<T>().AddAsync(entity);
        // Saving at once also commits any other pending changes on this context.
        await Context.SaveChangesAsync();
    }

    public async Task Update(T entity)
    {
        // Attaches an entity from any context and marks it modified.
        Context.Set<T>().Update(entity);
        await Context.SaveChangesAsync();
    }

    public async Task Delete(Guid id)
    {
        // When no row matches, entity is null and Remove then throws instead of doing nothing.
        var entity = await Context.Set<T>().FirstOrDefaultAsync(x => x.Id == id);
        Context.Set<T>().Remove(entity);
        await Context.SaveChangesAsync();
    }

    public async Task DeleteAll(List<T> entities)
    {
        Context.Set<T>().RemoveRange(entities);
        await Context.SaveChangesAsync();
    }

    /// <summary>
    /// Persists edits made to entities returned by the tracked reads.
    /// </summary>
    public async Task SaveChangesAsync()
    {
        await Context.SaveChangesAsync();
    }
}
