/*
 * Exposes authenticated HTTP endpoints for folder and file operations. Each action resolves the
 * caller's user id from the request token, then hands that id, the payload and sometimes the raw
 * request to a manager. Folder create, edit and delete go to the file-type manager, while upload,
 * delete, rename, list and search go to the file manager. Every action has the same shape: look up
 * the user, return early with a fixed message if the lookup reports failure, otherwise return the
 * manager's response unchanged. On any exception it logs the error and returns a generic error
 * response.
 */
using System;
using System.Threading.Tasks;
using Dashboard.Backend.BLL.DTO.Request.File;
using Dashboard.Backend.BLL.DTO.Request.FileType;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
namespace Dashboard.Backend.Controllers {
    /// <summary>
    /// Routes are the controller name plus the action route, so a POST to File/createfolder reaches
    /// CreateFolder. [ApiController] makes unannotated complex parameters bind from the body.
    /// Class-level [Authorize] requires an authenticated caller, and each action adds its own named
    /// policy on top of that.
    /// </summary>
    [Route("[controller]/")]
    [ApiController]
    [Authorize]
    public class FileController : ControllerBase {
        /// <summary>
        /// Services arrive through constructor injection and are kept in fields for the actions to
        /// use.
        /// </summary>
        public FileController(IConfiguration configuration, IMemoryCache memoryCache, IFileTypeManager fileTypeManager, ILogger<FileController> logger, IAuthManager authManager,IFileManager fileManager) {
            Configuration = configuration;
            _memoryCache = memoryCache;
            _fileTypeManager = fileTypeManager;
            _logger = logger;
            _authManager = authManager;
            _fileManager = fileManager;
        }
        readonly IFileManager _fileManager;
        readonly IFileTypeManager _fileTypeManager;
        readonly IAuthManager _authManager;
        readonly ILogger<FileController> _logger;
        private readonly IMemoryCache _memoryCache;

        public IConfiguration Configuration { get; }

        /// <summary>
        /// [DisableRequestSizeLimit] lifts the server's default request body size cap for this
        /// action. The policy string is used as a policy name for the authorization check.
        /// </summary>
        [HttpPost]
        [Route("createfolder")]
        [Authorize("Permissions:604")]
        [DisableRequestSizeLimit]
        public async Task<GenericResponse<object>> CreateFolder([FromBody] FileTypeDto vm) {
            var response = new GenericResponse<object>();
            try {
                // The token lookup runs before any manager call so that each operation is tied to
                // a user id. The id is read here but passed on only when the lookup reports
                // success.
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                // When the lookup fails, no manager is called and the response carries only the
                // fixed message set below.
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                // The manager's result is returned as is, so its success flag and message reach
                // the client directly. Request is passed along so the manager can read request
                // data itself.
                return _fileTypeManager.CreateFolder(vm, userId, Request);
            }
            catch (Exception ex) {
                // Exceptions from the token lookup or the manager are caught here and logged at
                // Critical level with the exception. They are replaced by a generic message, so no
                // exception detail reaches the client.
                _logger.LogCritical(ex, "Error in File/CreateFolder");
                response.success = false;
                response.message = "Bir hata oluþtu.";
                return response;
            }
        }

        [HttpPost]
        [Route("editfolder")]
        [Authorize("Permissions:605")]
        [DisableRequestSizeLimit]
        public async Task<GenericResponse<object>> EditFolder([FromForm] FileTypeDto vm) {
            var response = new GenericResponse<object>();
            try {
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                return _fileTypeManager.EditFolder(vm, userId, Request);
            }
            catch (Exception ex) {
                _logger.LogCritical(ex, "Error in File/EditFolder");
                response.success = false;
                response.message = "Bir hata oluþtu.";
                return response;
            }
        }

        [HttpPost]
        [Route("deletefolder")]
        [Authorize("Permissions:606")]
        [DisableRequestSizeLimit]
        public async Task<GenericResponse<object>> DeleteFolder([FromBody] FileTypeDeleteRequest req) {
            var response = new GenericResponse<object>();
            try {
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                return _fileTypeManager.DeleteFolder(req.id, userId, Request);
            }
            catch (Exception ex) {
                _logger.LogCritical(ex, "Error in File/DeleteFolder");
                response.success = false;
                response.message = "Bir hata oluþtu.";
                return response;
            }
        }

        [HttpPost]
        [Route("softupload")]
        [Authorize("Permissions:601")]
        [DisableRequestSizeLimit]
        public async Task<GenericResponse<object>> SoftUpload([FromForm] BLL.DTO.Dashboard.ViewModel.FileViewModel vm) {
            var response = new GenericResponse<object>();
            try {
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                return _fileManager.SoftUpload(userId, vm, Request);
            }
            catch (Exception ex) {
                // These file actions log at Error level, while the folder actions above log at
                // Critical.
                _logger.LogError(ex, "Error in File/SoftUpload");
                response.success = false;
                response.message = "Bir hata oluþtu.";
                return response;
            }
        }

        [HttpPost]
        [Route("uploadfile")]
        [Authorize("Permissions:601")]
        [DisableRequestSizeLimit]
        public async Task<GenericResponse<object>> UploadFile([FromForm] BLL.DTO.Dashboard.ViewModel.FileViewModel vm) {
            var response = new GenericResponse<object>();
            try {
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                return _fileManager.UploadFile(userId, vm, Request);
            }
            catch (Exception ex) {
                _logger.LogError(ex, "Error in File/UploadFile");
                response.success = false;
                response.message = "Bir hata oluþtu.";
                return response;
            }
        }

        [HttpPost]
        [Route("delete")]
        [Authorize("Permissions:602")]
        [DisableRequestSizeLimit]
        public async Task<GenericResponse<object>> Delete(FileDeleteInput input) {
            var response = new GenericResponse<object>();
            try {
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                return _fileManager.Delete(userId, input, Request);
            }
            catch (Exception ex) {
                _logger.LogError(ex, "Error in File/Delete");
                response.message = "Bir hata oluþtu";
                response.success = false;
                return response;
            }
        }

        [HttpPost]
        [Route("rename")]
        [Authorize("Permissions:607")]
        public async Task<GenericResponse<object>> Rename(FileRenameInput input) {
            var response = new GenericResponse<object>();
            try {
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                return _fileManager.Rename(userId, input, Request);
            }
            catch (Exception ex) {
                _logger.LogError(ex, "Error in File/Rename");
                response.success = false;
                response.message = "Bir hata oluþtu.";
                response.success = false;
                return response;
            }
        }

        [HttpGet("list")]
        [Authorize("Permissions:600")]
        public async Task<GenericResponse<object>> List(int id = 0) {
            var response = new GenericResponse<object>();
            try {
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                return _fileManager.List(userId, id);
            }
            catch (Exception ex) {
                _logger.LogError(ex, "Error in File/List");
                response.message = "Bir hata oluþtu";
                response.success = false;
                return response;
            }
        }

        [HttpGet("listforpage")]
        [Authorize("Permissions:600")]
        public async Task<GenericResponse<object>> ListForPage(int id = 0) {
            var response = new GenericResponse<object>();
            try {
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                return _fileManager.ListForPage(userId, id);
            }
            catch (Exception ex) {
                _logger.LogError(ex, "Error in File/ListForPage");
                response.message = "Bir hata oluþtu";
                response.success = false;
                return response;
            }
        }

        [HttpGet("search")]
        [Authorize("Permissions:600")]
        public async Task<GenericResponse<object>> Search(string key) {
            var response = new GenericResponse<object>();
            try {
                var getUserIdResponse = await _authManager.GetUserIdFromTokenAsync(Request);
                var userId = getUserIdResponse.data;
                if (getUserIdResponse.success is false) {
                    response.message = "Kullanýcý bulunamadý";
                    return response;
                }
                return _fileManager.Search(userId, key);
            }
            catch (Exception ex) {
                _logger.LogError(ex, "Error in File/Search");
                response.message = "Bir hata oluþtu";
                return response;
            }
        }

    }
}
