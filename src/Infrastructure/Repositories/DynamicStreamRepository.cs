/*
 * Reads and writes DynamicStream rows through the EF Core context, with related data such as
 * dimensions, measures and filters loaded eagerly in most queries. GetById keeps a per-instance
 * dictionary of streams it has found and lets only one of its calls run at a time. On a cache miss
 * it loads through GetDynamicStreamsByIds. Deletion is soft: rows stay and get an IsDeleted flag,
 * which only some queries filter on. Every write method saves at once.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models;
using Microsoft.EntityFrameworkCore;

namespace Dashboard.Backend.Infrastructure.Repositories;

public class DynamicStreamRepository(EfDashboardDbContext context) : IDynamicStreamRepository
{
    private EfDashboardDbContext Context { get; set; } = context;
    /// <summary>
    /// Holds 0 when free and 1 while a GetById call is running; no other method reads it.
    /// </summary>
    private int _isRunning = 0;
    /// <summary>
    /// Streams are added only when found and are not removed or refreshed by any method here, so
    /// GetById returns the cached object even after Update or DeleteById on this instance.
    /// </summary>
    private Dictionary<Guid, DynamicStream> _DynamicStreams = new Dictionary<Guid, DynamicStream>();

    public async Task<DynamicStream?> GetById(Guid id)
    {
        // Only one GetById per instance runs at a time: later calls wait, checking again every 100
        // ms, until the running one clears the flag. The flag is checked and set in one step, so
        // two waiters cannot both take it.
        while(Interlocked.CompareExchange(ref _isRunning, 1, 0) == 1)
        {
            await Task.Delay(100);
        }

        try
        {
            // A cache hit returns without a database query and without the includes being
            // reloaded.
            if (_DynamicStreams.ContainsKey(id)) return _DynamicStreams[id];

            // Reuses the list query with a single id. An unknown id gives an empty list and null,
            // which is not cached, so the next call for it queries again.
            var streams = await GetDynamicStreamsByIds([id]);
            var stream = streams.FirstOrDefault();

            if (stream != null) _DynamicStreams.Add(id, stream);

            return stream;
        }
        catch(Exception e)
        {
            // The error is written out and rethrown unchanged, so callers still see the original
            // exception.
            Console.WriteLine(e);

            throw;
        }
        finally
        {
            // Runs on success, cache hit and exception alike; without it a failed call would leave
            // the flag at 1 and every later GetById would wait forever.
            Volatile.Write(ref _isRunning, 0);
        }
    }

    public async Task<List<DynamicStream?>> GetDynamicStreamsByIds(List<Guid> DynamicStreamsIds)
    {
        return await Context.DynamicStreams.Where(x => DynamicStreamsIds.Contains(x.Id))
            .Include(x => x.DataSource)
            .Include(x => x.Filters)
            .Include(x => x.Dimensions).ThenInclude(x => x.ChildDrilldownColumns)
            .Include(x => x.Measures)
            .Include(x => x.DateDimensions)
            .ToListAsync();
    }

    public async Task<List<DynamicStream>> GetDynamicStreamsByIdsNoInclude(List<Guid> DynamicStreamsIds)
    {
        return await Context.DynamicStreams.Where(x => DynamicStreamsIds.Contains(x.Id))
           .IgnoreAutoIncludes()
           .ToListAsync();
    }

    public async Task<DynamicStream?> GetByIdNoTracking(Guid dynamicStreamId)
    {
        return await Context.DynamicStreams
            .Include(x => x.Dimensions).ThenInclude(x => x.ChildDrilldownColumns)
            .Include(x => x.Measures)
            .Include(x => x.DateDimensions)
            .Where(x => x.Id == dynamicStreamId)
            .AsNoTracking()
            .FirstOrDefaultAsync();
    }

    public async Task<DynamicStream?> GetDynamicStreamsMeasuresAndDimensionsById(Guid id)
    {
        return await Context.DynamicStreams
            .Include(x => x.DataSource)
            .Include(x => x.Filters)
            .Include(x => x.Dimensions).ThenInclude(x => x.ChildDrilldownColumns)
            .Include(x => x.Measures)
            .Include(x => x.DateDimensions)
            .Where(x => x.Id == id)
            .FirstOrDefaultAsync();
    }
    public async Task<ColumnField?> GetColumnByColumnId(Guid id)
    {
        return await Context.ColumnFields
            .Where(x => x.Id == id)
            .AsNoTracking()
            .FirstOrDefaultAsync();
    }

    public async Task<bool> Exists(Guid dateModelDynamicStreamsId)
    {
        return await Context.DynamicStreams.AnyAsync(x => x.Id == dateModelDynamicStreamsId);
    }

    public async Task<List<DynamicStream>> All()
    {
        return await Context.DynamicStreams
            .Include(x => x.DataSource)
            .Include(x => x.Filters)
            .Include(x => x.Dimensions).ThenInclude(x => x.ChildDrilldownColumns)
            .Include(x => x.Measures)
            .Include(x => x.DateDimensions)
            .ToListAsync();
    }
    public async Task<bool> CheckTableNameExistInOtherStreams(string tableName, Guid streamId)
    {
        // Both sides are lowered, so "Sales" matches "sales". The stream being checked and
        // soft-deleted streams are left out, so a stream can keep its own name.
        return await Context.DynamicStreams.AnyAsync(x => x.TableName.ToLower() == tableName.ToLower() && x.Id != streamId && !x.IsDeleted);
    }
    public async Task Insert(DynamicStream dynamicStream)
    {
        await Context.DynamicStreams.AddAsync(dynamicStream);
        await Context.SaveChangesAsync();
    }

    public async Task<bool> DeleteById(Guid id)
    {
        var stream = await Context.DynamicStreams.FirstOrDefaultAsync(x => x.Id == id);

        if (stream is null)
        {
            return false;
        }

        // The row stays in the table; queries that filter on IsDeleted will skip it from now on.
        stream.IsDeleted = true;
        stream.DeletedDate = DateTime.Now;
        await Context.SaveChangesAsync();

        return true;
    }

    public async Task<bool> Update(DynamicStream newDynamicStream)
    {
        // Attaches the stream and the related entities reachable from it, marking them modified.
        // The method returns true whenever saving does not throw.
        Context.DynamicStreams.Update(newDynamicStream);

        await Context.SaveChangesAsync();

        return true;
    }

    public async Task<bool> UpdateAll(List<DynamicStream> newDynamicStreams)
    {
        Context.DynamicStreams.UpdateRange(newDynamicStreams);

        await Context.SaveChangesAsync();

        return true;
    }

    public async Task<DynamicStream> GetStreamsByTableName(string tableName)
    {
        // Unlike the name check above, this compares the name without lowering it and does not
        // skip deleted streams.
        return await Context.DynamicStreams.Where(x => x.TableName == tableName)
            .Include(x => x.Dimensions).ThenInclude(x => x.ChildDrilldownColumns)
            .Include(x => x.Measures)
            .Include(x => x.DateDimensions)
            .AsNoTracking()
            .FirstOrDefaultAsync();
    }

    public async Task<List<DynamicStream>> FindBy(System.Linq.Expressions.Expression<Func<DynamicStream, bool>> predicate)
    {
        // The predicate is run by the database query, and no related data is included.
        return await Context.DynamicStreams.Where(predicate)
            .ToListAsync();
    }
    public async Task<List<DynamicStream>> AllStreamsWithAttributesAndDateDimensionsMinimal()
    {
        // Deleted streams are left out, and date dimensions are the only related data loaded.
        return await Context.DynamicStreams.Where(x => !x.IsDeleted)
             .IgnoreAutoIncludes()
             .Include(x => x.DateDimensions)
             .AsNoTracking()
             .ToListAsync();
    }
    public async Task<List<DynamicStream>> AllStreamsOnlyMinimal()
    {
        return await Context.DynamicStreams.Where(x => !x.IsDeleted)
             .IgnoreAutoIncludes()
             .AsNoTracking()
             .ToListAsync();
    }

    public async Task<DynamicStream?> GetDynamicStreamMeasuresAndDimensionsById(Guid id)
    {
        return await Context.DynamicStreams
            .Include(x => x.DataSource)
            .Include(x => x.Filters)
            .Include(x => x.Dimensions).ThenInclude(x => x.ChildDrilldownColumns)
            .Include(x => x.Measures)
            .Include(x => x.DateDimensions)
            .Where(x => x.Id == id)
            .FirstOrDefaultAsync();
    }
}
