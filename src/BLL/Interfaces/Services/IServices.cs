/*
 * Data-service contracts for logs, forms, menus, settings, page types, pages, page components,
 * components, containers, users, files, file types, operation claims and publishing. Most methods
 * return ServiceResult or ServiceResult<T>, a success flag and message plus data, though several
 * lookups hand back the bare entity or list. Filters are expression trees, so implementations can
 * pass them to a query provider, and the generic selector overloads project entities into shapes
 * the caller chooses. IPublishService gathers package bookkeeping, last-approved lookups per
 * object kind and execution of SQL text.
 */
using System.Linq.Expressions;
using Dashboard.Backend.BLL.DTO.Request.Publish;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Entity.Core;
using Microsoft.AspNetCore.Http;
using static Dashboard.Backend.DAL.Enums.Enums;
using File = Dashboard.Backend.DAL.Entity.File;

namespace Dashboard.Backend.BLL.Interfaces.Services
{
    public interface ILogService
    {
        /// <summary>
        /// userId arrives as a string and recordId may be null; oldValue and newValue accept any
        /// objects, so one call can record both sides of a change.
        /// </summary>
        void AddLog(string userId, string tableName, string action, int? recordId, bool isSuccess, LogType logType, string ipAddress, object oldValue, object newValue);
    }

    public interface IProdService
    {
        string HttpGetClient(string serviceUrl, string userToken, string username, string password);
    }

    public interface IFormService
    {
        ServiceResult<Form> GetById(int id);
        ServiceResult<List<Form>> GetList();
        /// <summary>
        /// Form reads are synchronous, while Delete, Update and Add are asynchronous.
        /// </summary>
        Task<ServiceResult> Delete(int id);
        Task<ServiceResult> Update(Form form);
        Task<ServiceResult<Form>> Add(Form form);
    }

    public interface IFormDataService
    {
        ServiceResult<List<FormData>> GetList(Expression<Func<FormData, bool>> filter = null);
    }

    public interface IMenuService
    {
        Task<ServiceResult<List<Menu>>> GetList();
        Task<ServiceResult<Menu>> GetByIdAsync(int id);
        /// <summary>
        /// Menu lookup by id comes in both async and sync forms.
        /// </summary>
        ServiceResult<Menu> GetById(int id);
        Task<ServiceResult> Add(Menu menu);
        Task<ServiceResult> Update(Menu menu);
        Task<ServiceResult> Delete(Menu menu);
        Task<ServiceResult<Menu>> Copy(Menu menu, int? parentId);
    }

    public interface ISettingService
    {
        Task<ServiceResult<Setting>> GetById(int id);
        Task<ServiceResult<Setting>> Add(Setting setting);
        Task<ServiceResult<Setting>> Update(Setting setting);
        Task<ServiceResult<Setting>> Delete(Setting setting);
        Task<ServiceResult<List<Setting>>> GetList();
        Task<ServiceResult<List<Setting>>> GetListByParentId(int parentId);
    }

    public interface IPageTypeService
    {
        Task<ServiceResult<List<PageType>>> GetList();
        /// <summary>
        /// GetById returns a bare PageType with no ServiceResult, and Delete is synchronous, unlike
        /// Add and Update.
        /// </summary>
        PageType GetById(int id);
        Task<ServiceResult<PageType>> Add(PageType pageType);
        Task<ServiceResult<PageType>> Update(PageType pageType);
        ServiceResult<bool> Delete(int id);
    }

    public interface IPageService
    {
        /// <summary>
        /// The three flags default to true and name the related data to include: parent, sub pages
        /// and preview.
        /// </summary>
        ServiceResult<Page> GetById(int id, bool withParent = true, bool withSubPages = true, bool withPreview = true);
        ServiceResult<List<Page>> GetList(bool withParent = true, bool withSubPages = true, bool withPreview = true);
        ServiceResult<List<T>> GetListWithType<T>(Expression<Func<Page, bool>> predicate, Expression<Func<Page, T>> selector);
        /// <summary>
        /// Same projection as GetListWithType, but returns the list without a ServiceResult
        /// wrapper.
        /// </summary>
        List<T> GetPageListWithPredicateWithSelect<T>(Expression<Func<Page, bool>> predicate, Expression<Func<Page, T>> selector);
        ServiceResult<List<Page>> GetPageListWithPredicate(Expression<Func<Page, bool>> predicate);
        string GetFullSlug(Page page);
        List<Page> GetAllowedPages(List<Page> pages, HttpContext context);
        /// <summary>
        /// Allowed page ids are passed as strings, not ints.
        /// </summary>
        Page UserLevelAllowedPageDetail(int pageId, List<string> allowedPageIds);
        ServiceResult<Page> Add(Page page);
        ServiceResult<Page> Update(Page page);
        ServiceResult<Page> Delete(Page page);
        /// <summary>
        /// Bare-entity counterpart of GetById, without the include flags.
        /// </summary>
        Page GetPageById(int id);
        ServiceResult<List<Page>> GetSubPageList(int id);
    }

    public interface IPageComponentService
    {
        ServiceResult<PageComponent> Add(PageComponent pcom);
        ServiceResult<PageComponent> Update(PageComponent pcom);
        ServiceResult<PageComponent> Delete(PageComponent pcom);
        ServiceResult<List<PageComponent>> GetList(Expression<Func<PageComponent, bool>> filter = null);
        ServiceResult<PageComponent> GetById(int id);
        ServiceResult<PageComponent> GetByPredicate(Expression<Func<PageComponent, bool>> predicate);
        /// <summary>
        /// Looks a page component up by its component id rather than by its own id.
        /// </summary>
        ServiceResult<PageComponent> GetByPcomComponentId(int componentId);
        ServiceResult<List<T>> GetListWithType<T>(Expression<Func<PageComponent, bool>> predicate, Expression<Func<PageComponent, T>> selector);
        ServiceResult<List<PageComponent>> GetPageParentPcoms(int pageId);
    }

    public interface IComponentService
    {
        ServiceResult<List<Component>> GetList(Expression<Func<Component, bool>> filter = null);
        ServiceResult<Component> GetById(int id);
        ServiceResult<Component> GetByPredicate(Expression<Func<Component, bool>> predicate);
        /// <summary>
        /// The bool is wrapped in ServiceResult, so callers read it from Data.
        /// </summary>
        ServiceResult<bool> IsExist(int componentId);
    }

    public interface IComponentTypeService
    {
        ServiceResult<List<ComponentType>> GetList();
    }

    public interface IContainerService
    {
        Task<ServiceResult<List<Container>>> GetListByPageIdAsync(int pageId);
        Task<ServiceResult<Container>> Get(Expression<Func<Container, bool>> predicate);
        ServiceResult<Container> Add(Container container);
        /// <summary>
        /// Unlike the other container reads, GetList returns a bare list and its predicate is
        /// optional.
        /// </summary>
        List<Container> GetList(Expression<Func<Container, bool>> predicate = null);
        ServiceResult<Container> GetById(int id);
    }

    public interface IUserService
    {
        ServiceResult<User> GetById(int id);
        /// <summary>
        /// GetByMail returns the user directly, with no ServiceResult.
        /// </summary>
        User GetByMail(string mail);
        List<User> GetList(Expression<Func<User, bool>> filter = null);
    }

    public interface IFileService
    {
        ServiceResult<File> GetById(int id);
    }

    public interface IFileTypeService
    {
        ServiceResult<FileType> GetById(int id);
    }

    public interface IOperationClaimService
    {
        ServiceResult<List<OperationClaim>> GetList();
    }

    public interface IPublishService
    {
        Task<ServiceResult<List<Package>>> GetPackageListByStatusAsync(int status);
        /// <summary>
        /// AddPackageAsync builds a package from an AddInput and the acting user's id, while
        /// AddPackageObjAsync stores a Package the caller has already built.
        /// </summary>
        Task<ServiceResult<Package>> AddPackageAsync(AddInput input, int userId);
        Task<ServiceResult<Package>> GetPackageByIdAsync(int id);
        Task<ServiceResult<Package>> UpdatePackageAsync(Package package);
        /// <summary>
        /// One last-approved lookup per object kind: page, menu, file, setting and page component,
        /// each keyed by that object's id.
        /// </summary>
        Task<ServiceResult<Package>> GetLastApprovedPackageByPageIdAsync(int id);
        Task<ServiceResult<Package>> GetLastApprovedPackageByMenuIdAsync(int id);
        Task<ServiceResult<Package>> GetLastApprovedPackageByFileIdAsync(int id);
        Task<ServiceResult<Package>> GetLastApprovedPackageBySettingIdAsync(int id);
        Task<ServiceResult<Package>> GetLastApprovedPackageByPcomIdAsync(int id);
        Task<ServiceResult<Package>> AddPackageObjAsync(Package package);
        /// <summary>
        /// Both command forms take raw SQL text and report the outcome as a bool in ServiceResult.
        /// </summary>
        Task<ServiceResult<bool>> CommandAsync(string sql);
        ServiceResult<bool> Command(string sql);
        ServiceResult<List<Menu>> GetMenuList();
        ServiceResult<Page> GetPageByID(int id);
        Task<ServiceResult<Page>> GetPageByIdAsync(int id);
        ServiceResult<PageType> GetPageType(int typeId);
        Task<ServiceResult<PageComponent>> GetPageComponentByIdAsync(int id);
        ServiceResult<Container> GetPageContainerByID(int id);
    }
}
