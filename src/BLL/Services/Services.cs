/*
 * Gathers the small data services for logs, forms, menus, settings, page and component types,
 * components, containers, users, files and operation claims. Each goes through the ServiceBase
 * helpers Query and Save or opens its own context from the shared factory, disposed when the call
 * ends, and wraps results with Ok or Found. Writes mostly pass an entity with the EntityState to
 * apply; deletes by id use ExecuteDelete, which runs at once in the database without loading rows.
 * MenuService.Copy is the one recursive operation, rebuilding a menu tree under a new parent.
 */
using System.Linq.Expressions;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Entity.Core;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using static Dashboard.Backend.DAL.Enums.Enums;
using File = Dashboard.Backend.DAL.Entity.File;

namespace Dashboard.Backend.BLL.Services
{
    public class LogService : ServiceBase, ILogService
    {
        /// <summary>
        /// Ignoring reference loops lets entity graphs whose navigations point back at a parent
        /// serialize instead of throwing.
        /// </summary>
        static readonly JsonSerializerSettings JsonSettings = new() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
        private readonly ILogger<LogService> _logger;

        public LogService(IDbContextFactory<CmsDbContext> factory, ILogger<LogService> logger) : base(factory)
        {
            _logger = logger;
        }

        /// <summary>Callers never await this, so a failure is only written to the application log.</summary>
        public void AddLog(string userId, string tableName, string action, int? recordId, bool isSuccess, LogType logType, string ipAddress, object oldValue, object newValue)
        {
            try
            {
                // Null old or new values stay null rather than the JSON text "null"; the time is
                // the local DateTime.Now and the LogType is stored as its int value.
                Save(new Log
                {
                    LOG_UserID = userId, LOG_TableName = tableName, LOG_Action = action, LOG_RecordID = recordId, LOG_IsSuccess = isSuccess,
                    LOG_Type = (int)logType, LOG_IpAddress = ipAddress, LOG_Date = DateTime.Now,
                    LOG_OldValue = oldValue == null ? null : JsonConvert.SerializeObject(oldValue, JsonSettings),
                    LOG_NewValue = newValue == null ? null : JsonConvert.SerializeObject(newValue, JsonSettings)
                }, EntityState.Added);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Log row could not be written");
            }
        }
    }

    public class FormService : ServiceBase, IFormService
    {
        public FormService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        public ServiceResult<Form> GetById(int id) => Found(Query<Form>(q => q.Where(f => f.FRM_ID == id)).FirstOrDefault());

        public ServiceResult<List<Form>> GetList() => Ok(Query<Form>());

        public async Task<ServiceResult> Delete(int id)
        {
            using var db = Factory.CreateDbContext();
            // The form's data rows are removed first, each ExecuteDeleteAsync running at once as
            // its own statement, so no FormData row is left pointing at a removed form.
            await db.FormDatas.Where(d => d.FDT_FormID == id).ExecuteDeleteAsync();
            // A zero count means no form had that id, reported through Found with null.
            return await db.Forms.Where(f => f.FRM_ID == id).ExecuteDeleteAsync() > 0 ? Ok(true) : Found<object>(null);
        }

        /// <summary>
        /// Existence is checked by a separate read, so the update only goes ahead for an id that
        /// already exists.
        /// </summary>
        public Task<ServiceResult> Update(Form form) => Task.FromResult<ServiceResult>(GetById(form.FRM_ID).Success ? Save(form, EntityState.Modified) : Found<Form>(null));

        public async Task<ServiceResult<Form>> Add(Form form)
        {
            using var db = Factory.CreateDbContext();
            // After SaveChangesAsync EF Core writes a store-generated key back into form, so the
            // returned Ok carries the new FRM_ID.
            db.Forms.Add(form);
            await db.SaveChangesAsync();
            return Ok(form);
        }
    }

    public class FormDataService : ServiceBase, IFormDataService
    {
        public FormDataService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        /// <summary>
        /// A null filter returns every row.
        /// </summary>
        public ServiceResult<List<FormData>> GetList(Expression<Func<FormData, bool>> filter = null) => Ok(Query<FormData>(q => filter == null ? q : q.Where(filter)));
    }

    public class MenuService : ServiceBase, IMenuService
    {
        public MenuService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        /// <summary>All menus of every level; loading them in one context links each SubMenus list.</summary>
        public Task<ServiceResult<List<Menu>>> GetList() => Task.FromResult(Ok(Query<Menu>()));

        /// <summary>
        /// Loads every menu and picks the id in memory, so the found menu's SubMenus are linked
        /// from the same load.
        /// </summary>
        public ServiceResult<Menu> GetById(int id) => Found(Query<Menu>().FirstOrDefault(m => m.MNU_ID == id));

        public Task<ServiceResult<Menu>> GetByIdAsync(int id) => Task.FromResult(GetById(id));

        public Task<ServiceResult> Add(Menu menu) => Task.FromResult<ServiceResult>(Save(menu, EntityState.Added));

        public Task<ServiceResult> Update(Menu menu) => Task.FromResult<ServiceResult>(Save(menu, EntityState.Modified));

        public Task<ServiceResult> Delete(Menu menu) => Task.FromResult<ServiceResult>(Save(menu, EntityState.Deleted));

        /// <summary>Copies the menu with its whole sub-tree under parentId.</summary>
        public async Task<ServiceResult<Menu>> Copy(Menu menu, int? parentId)
        {
            // The copy takes the field values but not MNU_ID, so the store gives it a new id, and
            // its parent is parentId rather than the source's parent.
            var copy = new Menu
            {
                MNU_ParentID = parentId, MNU_Order = menu.MNU_Order, MNU_Status = menu.MNU_Status, MNU_Title = menu.MNU_Title, MNU_Url = menu.MNU_Url,
                MNU_Slug = menu.MNU_Slug, MNU_Icon = menu.MNU_Icon, MNU_Target = menu.MNU_Target, MNU_Class = menu.MNU_Class,
                MNU_Description = menu.MNU_Description, MNU_Image = menu.MNU_Image
            };
            // The copy must be saved before its children, since each child's MNU_ParentID is
            // copy.MNU_ID; a failed save stops the copy and returns that result.
            var added = Save(copy, EntityState.Added);
            if (!added.Success) return added;
            copy.SubMenus = new List<Menu>();
            // Depth-first: for A with children B and C, where B has child D, the order is A, B, D,
            // C. A child whose copy fails is left out and the others go on; a null SubMenus copies
            // no children.
            foreach (var sub in menu.SubMenus ?? new List<Menu>())
            {
                var subCopy = await Copy(sub, copy.MNU_ID);
                if (subCopy.Success) copy.SubMenus.Add(subCopy.Data);
            }
            // The result holds the copy with only the sub-copies that succeeded.
            return Ok(copy);
        }
    }

    public class SettingService : ServiceBase, ISettingService
    {
        public SettingService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        public Task<ServiceResult<Setting>> GetById(int id) => Task.FromResult(Found(Query<Setting>(q => q.Where(s => s.SET_ID == id)).FirstOrDefault()));

        public Task<ServiceResult<Setting>> Add(Setting setting) => Task.FromResult(Save(setting, EntityState.Added));

        public Task<ServiceResult<Setting>> Update(Setting setting) => Task.FromResult(Save(setting, EntityState.Modified));

        public Task<ServiceResult<Setting>> Delete(Setting setting) => Task.FromResult(Save(setting, EntityState.Deleted));

        public Task<ServiceResult<List<Setting>>> GetList() => Task.FromResult(Ok(Query<Setting>()));

        /// <summary>
        /// Direct children of parentId only, not deeper settings.
        /// </summary>
        public Task<ServiceResult<List<Setting>>> GetListByParentId(int parentId) => Task.FromResult(Ok(Query<Setting>(q => q.Where(s => s.SET_ParentID == parentId))));
    }

    public class PageTypeService : ServiceBase, IPageTypeService
    {
        public PageTypeService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        public Task<ServiceResult<List<PageType>>> GetList() => Task.FromResult(Ok(Query<PageType>()));

        /// <summary>
        /// Null when no type has the id.
        /// </summary>
        public PageType GetById(int id) => Query<PageType>(q => q.Where(t => t.PGT_ID == id)).FirstOrDefault();

        public Task<ServiceResult<PageType>> Add(PageType pageType) => Task.FromResult(Save(pageType, EntityState.Added));

        public Task<ServiceResult<PageType>> Update(PageType pageType) => Task.FromResult(Save(pageType, EntityState.Modified));

        public ServiceResult<bool> Delete(int id)
        {
            using var db = Factory.CreateDbContext();
            // Ok either way; Data is true only when a row with that id was deleted.
            return Ok(db.PageTypes.Where(t => t.PGT_ID == id).ExecuteDelete() > 0);
        }
    }

    public class ComponentTypeService : ServiceBase, IComponentTypeService
    {
        public ComponentTypeService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        public ServiceResult<List<ComponentType>> GetList() => Ok(Query<ComponentType>());
    }

    public class ComponentService : ServiceBase, IComponentService
    {
        public ComponentService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        /// <summary>
        /// A null filter gives every component; rows come with their type, in COM_Order.
        /// </summary>
        List<Component> Find(Expression<Func<Component, bool>> filter) =>
            Query<Component>(q => (filter == null ? q : q.Where(filter)).Include(c => c.ComponentType).OrderBy(c => c.COM_Order));

        public ServiceResult<List<Component>> GetList(Expression<Func<Component, bool>> filter = null) => Ok(Find(filter));

        public ServiceResult<Component> GetById(int id) => Found(Find(c => c.COM_ID == id).FirstOrDefault());

        /// <summary>
        /// The first match in COM_Order wins when several components fit.
        /// </summary>
        public ServiceResult<Component> GetByPredicate(Expression<Func<Component, bool>> predicate) => Found(Find(predicate).FirstOrDefault());

        public ServiceResult<bool> IsExist(int componentId)
        {
            using var db = Factory.CreateDbContext();
            var exists = db.Components.Any(c => c.COM_ID == componentId);
            // Success mirrors existence, so a missing component comes back unsuccessful with Data
            // false.
            return new ServiceResult<bool> { Success = exists, Data = exists };
        }
    }

    public class ContainerService : ServiceBase, IContainerService
    {
        public ContainerService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        /// <summary>The page's top-level containers: callers reach the nested ones through CON_ParentID.</summary>
        public Task<ServiceResult<List<Container>>> GetListByPageIdAsync(int pageId) =>
            Task.FromResult(Ok(Query<Container>(q => q.Where(c => c.CON_PageID == pageId && c.CON_ParentID == null).OrderBy(c => c.CON_Order))));

        /// <summary>Null when no container matches: PageComponent/create checks the result itself for null.</summary>
        public Task<ServiceResult<Container>> Get(Expression<Func<Container, bool>> predicate) =>
            Task.FromResult(Query<Container>(q => q.Where(predicate)).FirstOrDefault() is { } container ? Ok(container) : null);

        public ServiceResult<Container> Add(Container container) => Save(container, EntityState.Added);

        /// <summary>
        /// A null predicate returns every container.
        /// </summary>
        public List<Container> GetList(Expression<Func<Container, bool>> predicate = null) => Query<Container>(q => predicate == null ? q : q.Where(predicate));

        public ServiceResult<Container> GetById(int id) => Found(Query<Container>(q => q.Where(c => c.CON_ID == id)).FirstOrDefault());
    }

    public class UserService : ServiceBase, IUserService
    {
        public UserService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        public ServiceResult<User> GetById(int id) => Found(Query<User>(q => q.Where(u => u.USR_ID == id)).FirstOrDefault());

        /// <summary>
        /// Exact match on USR_Email; null when no user has it.
        /// </summary>
        public User GetByMail(string mail) => Query<User>(q => q.Where(u => u.USR_Email == mail)).FirstOrDefault();

        public List<User> GetList(Expression<Func<User, bool>> filter = null) => Query<User>(q => filter == null ? q : q.Where(filter));
    }

    public class FileService : ServiceBase, IFileService
    {
        public FileService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        public ServiceResult<File> GetById(int id)
        {
            // The file and its type name come from two separate queries.
            var file = Query<File>(q => q.Where(f => f.FL_ID == id)).FirstOrDefault();
            // TypeName stays null when the file's FL_TypeID matches no FileType.
            if (file != null) file.TypeName = Query<FileType>(q => q.Where(t => t.FLT_ID == file.FL_TypeID)).FirstOrDefault()?.FLT_Name;
            return Found(file);
        }
    }

    public class FileTypeService : ServiceBase, IFileTypeService
    {
        public FileTypeService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        public ServiceResult<FileType> GetById(int id) => Found(Query<FileType>(q => q.Where(t => t.FLT_ID == id)).FirstOrDefault());
    }

    public class OperationClaimService : ServiceBase, IOperationClaimService
    {
        public OperationClaimService(IDbContextFactory<CmsDbContext> factory) : base(factory) { }

        /// <summary>Ordered by id, so the admin claim (1) comes first.</summary>
        public ServiceResult<List<OperationClaim>> GetList() => Ok(Query<OperationClaim>(q => q.OrderBy(c => c.OC_ID)));
    }
}
