/*
 * Manager contracts for captcha, sign-in, logs, components, containers, files and folders, roles
 * and users. Every method answers with a GenericResponse envelope, and most operations that change
 * data also take the acting user's id and the current HttpRequest. Implementations are registered
 * as scoped services in ContentManagementExtensions, where FileManager alone serves two of these
 * interfaces.
 */
using Dashboard.Backend.BLL.DTO.Captcha;
using Dashboard.Backend.BLL.DTO.Dashboard.Auth;
using Dashboard.Backend.BLL.DTO.Dashboard.ViewModel;
using Dashboard.Backend.BLL.DTO.Request.Auth;
using Dashboard.Backend.BLL.DTO.Request.Container;
using Dashboard.Backend.BLL.DTO.Request.File;
using Dashboard.Backend.BLL.DTO.Request.FileType;
using Dashboard.Backend.BLL.DTO.Request.PermissionRole;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.DTO.Response.Auth;
using Dashboard.Backend.DAL.DTO;
using Dashboard.Backend.DAL.DTO.Container;
using Microsoft.AspNetCore.Http;

namespace Dashboard.Backend.BLL.Interfaces.Managers
{
    public interface ICaptchaManager
    {
        /// <summary>
        /// Checks a captcha token such as UserForLoginDto.Recaptcha and returns the pass-or-fail
        /// flag.
        /// </summary>
        CaptchaResponse Control(string recaptcha);
    }

    public interface IAuthManager
    {
        Task<GenericResponse<AccessToken>> LoginAsync(UserForLoginDto dto, HttpRequest request);
        Task<GenericResponse<UserDto>> MeAsync(string token, HttpRequest request);
        /// <summary>
        /// MeAsync takes the token explicitly, whereas this method has no token parameter and works
        /// from the request alone.
        /// </summary>
        Task<GenericResponse<int>> GetUserIdFromTokenAsync(HttpRequest request);
    }

    public interface ILogManager
    {
        Task<GenericResponse<object>> GetLogsAsync();
        /// <summary>
        /// Dates come in as strings, so their parsing and format rules sit in the implementation;
        /// page and itemCount page the result.
        /// </summary>
        Task<GenericResponse<object>> GetLogsWithFilter(int page, int type, string date, string dateEnd, int itemCount, int pageid, int pcomid);
        Task<GenericResponse<object>> GetByIdAsync(int id);
    }

    public interface IComponentManager
    {
        Task<GenericResponse<object>> DeleteAsync(int componentId, int userId, HttpRequest request);
        GenericResponse<object> Create(ComponentViewModel vm, int userId, HttpRequest request);
        GenericResponse<object> Edit(ComponentViewModel vm, int userId, HttpRequest request);
        GenericResponse<ComponentDto> GetById(int id);
        GenericResponse<object> Copy(int componentId, int userId, HttpRequest request);
        /// <summary>
        /// parentId and onlyActive narrow the listing; of these component operations only
        /// DeleteAsync is asynchronous.
        /// </summary>
        GenericResponse<List<ComponentDto>> GetAll(int parentId, bool onlyActive);
    }

    public interface IComponentTypeManager
    {
        GenericResponse<List<ComponentTypeDto>> GetAll();
    }

    public interface IContainerManager
    {
        GenericResponse<ContainerDto> Add(CreateContainerDto dto, int userId, HttpRequest request);
        /// <summary>
        /// Returns the containers of one page; showPassives controls whether passive ones are
        /// included.
        /// </summary>
        GenericResponse<List<ContainerDto>> GetPageContainerList(int pageId, bool showPassives);
        /// <summary>
        /// Sets a single container's order value, separately from a full Edit.
        /// </summary>
        GenericResponse<object> UpdateOrder(int containerId, int order, int userId, HttpRequest request);
        GenericResponse<object> Edit(UpdateContainerDto dto, int userId, HttpRequest request);
        GenericResponse<object> Delete(int containerId, int userId, HttpRequest request);
    }

    public interface IFileTypeManager
    {
        /// <summary>
        /// Folder operations on file types; FileManager implements this and IFileManager, and both
        /// resolve to one instance per scope.
        /// </summary>
        GenericResponse<object> CreateFolder(FileTypeDto dto, int userId, HttpRequest request);
        GenericResponse<object> EditFolder(FileTypeDto dto, int userId, HttpRequest request);
        GenericResponse<object> DeleteFolder(int id, int userId, HttpRequest request);
    }

    public interface IFileManager
    {
        /// <summary>
        /// SoftUpload and UploadFile both take the FileViewModel with its uploaded files, target
        /// TypeId and Name.
        /// </summary>
        GenericResponse<object> SoftUpload(int userId, FileViewModel vm, HttpRequest request);
        GenericResponse<object> UploadFile(int userId, FileViewModel vm, HttpRequest request);
        GenericResponse<object> Delete(int userId, FileDeleteInput input, HttpRequest request);
        GenericResponse<object> Rename(int userId, FileRenameInput input, HttpRequest request);
        /// <summary>
        /// Reads take the user id too, unlike the component and container reads.
        /// </summary>
        GenericResponse<object> List(int userId, int id);
        GenericResponse<object> ListForPage(int userId, int id);
        GenericResponse<object> Search(int userId, string key);
    }

    public interface IRoleManager
    {
        /// <summary>
        /// All role operations are asynchronous; the ones that change data also take the acting
        /// user and the request.
        /// </summary>
        Task<GenericResponse<object>> GetRolesAsync();
        Task<GenericResponse<object>> GetPermissionListAsync();
        Task<GenericResponse<object>> GetRoleByIdAsync(int roleId);
        Task<GenericResponse<object>> AddRoleAsync(AddRoleRequest request, int userId, HttpRequest httpRequest);
        Task<GenericResponse<object>> EditRoleAsync(EditRoleRequest request, int userId, HttpRequest httpRequest);
        Task<GenericResponse<object>> DeleteRoleByIdAsync(int roleId, int userId, HttpRequest httpRequest);
    }

    public interface IUserManager
    {
        GenericResponse<List<UserDto>> GetList(int currentUserId);
        GenericResponse<List<ClaimDto>> GetClaimList(int currentUserId);
        /// <summary>
        /// Returns UserDetailDto, whose Claims are bare ids, whereas GetList returns UserDto with
        /// full ClaimDto entries; every user method takes currentUserId, the caller, apart from any
        /// target id.
        /// </summary>
        Task<GenericResponse<UserDetailDto>> GetUserByIdAsync(int id, int currentUserId);
        Task<GenericResponse<object>> DeleteUserAsync(int userId, int currentUserId, HttpRequest request);
        Task<GenericResponse<object>> EditUserAsync(UserDetailDto dto, int currentUserId, HttpRequest request);
        Task<GenericResponse<object>> AddUserAsync(UserAddRequest request, int currentUserId, HttpRequest httpRequest);
    }
}
