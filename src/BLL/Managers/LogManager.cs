/*
 * Reads the audit log that the other managers write through the log service: all rows, one row by
 * id, or one filtered page. Nothing here changes log rows.
 */
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Services;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.Entity;
using Microsoft.EntityFrameworkCore;

namespace Dashboard.Backend.BLL.Managers
{
    public class LogManager : ServiceBase, ILogManager
    {
        public LogManager(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        /// <summary>
        /// Returns every log row, newest first, with no paging.
        /// </summary>
        public Task<GenericResponse<object>> GetLogsAsync() =>
            Task.FromResult(new GenericResponse<object> { success = true, data = Query<Log>(q => q.OrderByDescending(l => l.LOG_ID)) });

        /// <summary>
        /// One page (1-based) of log rows, newest first; type 0 means every type, the dates are
        /// inclusive days, pageid and pcomid select the rows of one page or page component.
        /// </summary>
        public Task<GenericResponse<object>> GetLogsWithFilter(int page, int type, string date, string dateEnd, int itemCount, int pageid, int pcomid)
        {
            using var db = Factory.CreateDbContext();
            // Each filter below narrows this same query, so all the given filters must hold.
            var query = db.Logs.AsNoTracking();
            if (type > 0) query = query.Where(l => l.LOG_Type == type);
            // An unparsable date is ignored. Any time part is dropped, so the range starts at
            // midnight.
            if (DateTime.TryParse(date, out var start)) query = query.Where(l => l.LOG_Date >= start.Date);
            // The bound is the next midnight, exclusive, so rows up to the last moment of the end
            // day are included.
            if (DateTime.TryParse(dateEnd, out var end)) query = query.Where(l => l.LOG_Date < end.Date.AddDays(1));
            if (pageid > 0) query = query.Where(l => l.LOG_TableName == "PAG_PAGE" && l.LOG_RecordID == pageid);
            if (pcomid > 0) query = query.Where(l => l.LOG_TableName == "PCOM_PAGE_COMPONENT" && l.LOG_RecordID == pcomid);
            // An item count of zero or less falls back to 30, and a page below 1 becomes 1.
            itemCount = itemCount > 0 ? itemCount : 30;
            page = Math.Max(page, 1);
            // The total is counted before paging so the client can work out the page count. Page 3
            // with 30 items skips 60 rows.
            var totalCount = query.Count();
            var logs = query.OrderByDescending(l => l.LOG_ID).Skip((page - 1) * itemCount).Take(itemCount).ToList();
            return Task.FromResult(new GenericResponse<object> { success = true, data = new { totalCount, page, itemCount, logs } });
        }

        public Task<GenericResponse<object>> GetByIdAsync(int id)
        {
            var log = Query<Log>(q => q.Where(l => l.LOG_ID == id)).FirstOrDefault();
            // A missing row gives success false and null data.
            return Task.FromResult(new GenericResponse<object> { success = log != null, data = log, message = log == null ? "Kayıt bulunamadı" : null });
        }
    }
}
