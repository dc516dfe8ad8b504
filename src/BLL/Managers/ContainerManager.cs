/*
 * Manages the containers of a page: adding, editing, reordering, deleting and listing them. Every
 * change ends in Done, which clears that page's cached list, writes a Page log entry and builds
 * the response, whether or not the save succeeded. Reads go through GetPageContainerList. It fills
 * the cache from the database sorted by order and filters inactive containers afterwards, so one
 * cached list serves both the active and the full view.
 */
using Dashboard.Backend.BLL.DTO.Request.Container;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Helpers;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.BLL.Services;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.DTO.Container;
using Dashboard.Backend.DAL.Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using static Dashboard.Backend.DAL.Enums.Enums;

namespace Dashboard.Backend.BLL.Managers
{
    /// <summary>
    /// A page's containers are cached under "containerlist_{pageId}", the key the page component
    /// actions clear; every change here clears it too.
    /// </summary>
    public class ContainerManager : ServiceBase, IContainerManager
    {
        private readonly IMemoryCache _memoryCache;
        private readonly ILogService _logService;

        public ContainerManager(IDbContextFactory<CmsDbContext> factory, IMemoryCache memoryCache, ILogService logService) : base(factory)
        {
            _memoryCache = memoryCache;
            _logService = logService;
        }

        /// <summary>
        /// A flat copy of the entity fields, used both for responses and for the old and new values
        /// in the log.
        /// </summary>
        static ContainerDto ToDto(Container c) => new()
        {
            Id = c.CON_ID, PageId = c.CON_PageID, ParentId = c.CON_ParentID, Status = c.CON_Status, Order = c.CON_Order,
            Name = c.CON_Name, Slug = c.CON_Slug, Css = c.CON_CSS, CreateDate = c.CON_CreateDate
        };

        /// <summary>
        /// Used by both Add and Edit, so an edit overwrites every field here, including page and
        /// parent. A null Status becomes 1, while Order is copied as given, even when null.
        /// </summary>
        static void Fill(Container c, CreateContainerDto dto)
        {
            c.CON_PageID = dto.PageId;
            c.CON_ParentID = dto.ParentId;
            c.CON_Name = dto.Name;
            c.CON_Slug = string.IsNullOrEmpty(dto.Slug) ? GenericHelper.GenerateSeoLink(dto.Name) : dto.Slug;
            c.CON_CSS = dto.Css;
            c.CON_Order = dto.Order;
            c.CON_Status = dto.Status ?? 1;
        }

        /// <summary>
        /// Runs after the save whatever its result. The cache is cleared, the log records the
        /// success flag, and on failure the save's message is returned with data still set.
        /// </summary>
        GenericResponse<T> Done<T>(ServiceResult result, Container c, string action, int userId, HttpRequest request, object oldValue, T data)
        {
            // Clears the list of the page that the container belongs to now.
            _memoryCache.Remove($"containerlist_{c.CON_PageID}");
            _logService.AddLog(userId.ToString(), "CON_CONTAINER", action, c.CON_ID, result.Success, LogType.Page, GenericHelper.GetIPAddress(request), oldValue, ToDto(c));
            return new GenericResponse<T> { success = result.Success, message = result.Success ? null : result.Message, data = data };
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        Container Load(int id) => Query<Container>(q => q.Where(c => c.CON_ID == id)).FirstOrDefault();

        public GenericResponse<ContainerDto> Add(CreateContainerDto dto, int userId, HttpRequest request)
        {
            // The create date is set only here; Fill never touches it, so edits keep it.
            var container = new Container { CON_CreateDate = DateTime.Now };
            Fill(container, dto);
            // Without an order, a new container goes after the page's existing ones. With 3
            // containers on the page it gets order 4.
            container.CON_Order ??= Query<Container>(q => q.Where(c => c.CON_PageID == dto.PageId)).Count + 1;
            // Arguments are evaluated left to right, so ToDto runs after Save and the data
            // includes the new id.
            return Done(Save(container, EntityState.Added), container, "ADD", userId, request, null, ToDto(container));
        }

        public GenericResponse<List<ContainerDto>> GetPageContainerList(int pageId, bool showPassives)
        {
            // The cache holds every container of the page, active and passive, for 30 minutes or
            // until a change clears it.
            var all = _memoryCache.GetOrCreate($"containerlist_{pageId}", entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(30);
                return Query<Container>(q => q.Where(c => c.CON_PageID == pageId).OrderBy(c => c.CON_Order)).Select(ToDto).ToList();
            });
            // Status above 0 counts as active. Filtering builds a new list and leaves the cached
            // one unchanged.
            return new() { success = true, data = all.Where(c => showPassives || c.Status > 0).ToList() };
        }

        public GenericResponse<object> UpdateOrder(int containerId, int order, int userId, HttpRequest request)
        {
            var container = Load(containerId);
            if (container == null) return new() { message = "Container bulunamadı" };
            var old = ToDto(container);
            // Sets only this container's order; the other containers keep theirs.
            container.CON_Order = order;
            return Done<object>(Save(container, EntityState.Modified), container, "ORDER", userId, request, old, true);
        }

        public GenericResponse<object> Edit(UpdateContainerDto dto, int userId, HttpRequest request)
        {
            var container = Load(dto.Id);
            if (container == null) return new() { message = "Container bulunamadı" };
            var old = ToDto(container);
            // Fill overwrites every editable field from dto; the create date stays.
            Fill(container, dto);
            return Done<object>(Save(container, EntityState.Modified), container, "EDIT", userId, request, old, ToDto(container));
        }

        /// <summary>A container that still holds page components is kept.</summary>
        public GenericResponse<object> Delete(int containerId, int userId, HttpRequest request)
        {
            var container = Load(containerId);
            if (container == null) return new() { message = "Container bulunamadı" };
            // Only page components pointing at this container block the delete; child containers
            // are not checked.
            if (Query<PageComponent>(q => q.Where(p => p.PCOM_ContainerID == containerId)).Any())
                return new() { message = "İçinde bileşen olan container silinemez" };
            // Both the old value and the logged new value are the container as it was before
            // deletion.
            return Done<object>(Save(container, EntityState.Deleted), container, "DELETE", userId, request, ToDto(container), containerId);
        }
    }
}
