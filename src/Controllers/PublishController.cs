/*
 * Publishes CMS content (pages, menus, files, settings, page components and containers) from this
 * server to the server named by NextServer, and writes such content into the local database when
 * another server posts it here. Each content kind has two endpoints. The GET one loads the item
 * locally, turns it into its model and posts it to the same route on NextServer. The POST one
 * receives that model and rewrites the local rows with SQL scripts built by the model classes; on
 * a master it then forwards the model to the sibling servers. Packages are stored JSON snapshots
 * with a type code (1 page, 2 menu, 3 file, 4 setting, 5 component, 6 container) and a status (1
 * approved, -1 rejected, 0 otherwise), and the package endpoints list, approve, reject, withdraw
 * and copy them from a previous CMS. Every outgoing call goes through HttpPostClient or
 * HttpGetClient, and callers without the publish flag get an admin e-mail instead of a publish.
 */
using Dashboard.Backend.BLL.Constant;
using Dashboard.Backend.BLL.DTO.Config;
using Dashboard.Backend.BLL.DTO.Request.Publish;
using Dashboard.Backend.BLL.DTO.Request.Publish.PContainer;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Repositories;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Enums;
using Entities.Dtos.PFile;
using Entities.Dtos.PMenu;
using Entities.Dtos.PPage;
using Entities.Dtos.PPcom;
using Entities.Dtos.PSetting;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Http;
using System.Net.Mail;
using Microsoft.Net.Http.Headers;
using static Dashboard.Backend.DAL.Enums.Enums;

namespace Dashboard.Backend.Controllers
{
    #region Default Publish
    [Route("[controller]/")]
    [ApiController]
    public class PublishController : ControllerBase
    {
        /// <summary>
        /// Read only in the constructor, to bind the BaseConfig and Proxy sections.
        /// </summary>
        public IConfiguration Configuration { get; }
        private readonly IUserService _userService;
        private readonly IPageService _pageService;
        private readonly IMenuService _menuService;
        private readonly ISettingService _settingService;
        private readonly IPageComponentService _pageComponentService;
        private readonly IFileTypeService _fileTypeService;
        private readonly IFileService _fileService;
        private readonly IPublishService _publishService;
        private readonly IComponentService _componentService;
        private readonly ILogService _logService;
        private readonly IContainerService _containerService;
        private readonly IOperationClaimService _operationClaimService;
        private readonly IHttpClientFactory _clientFactory;
        private readonly IAuthManager _authManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ILogger<PublishController> _logger;
        private readonly IUserOperationClaimRepository _userOperationClaimRepository;
        /// <summary>
        /// Static and rebound from configuration by every constructor call, so all requests share
        /// the latest binding. It supplies NextServer, SiblingServers, IsMaster, the upload
        /// credentials, PrevCMSUrl, CMSType, UI domains and mail paths to the endpoints, the HTTP
        /// helpers and the model script builders.
        /// </summary>
        private static BaseConfig _baseConfig;
        /// <summary>
        /// Proxy section, passed only to the menu, file and component insert-script builders.
        /// </summary>
        private static ProxyConfig _proxyConfig;

        /// <summary>
        /// Takes every collaborator by injection. The two configuration sections are re-read on
        /// each construction, which means once per request for a controller.
        /// </summary>
        public PublishController(
            IComponentService componentService,
            IConfiguration configuration,
            IOperationClaimService operationClaimService,
            IPublishService publishService,
            IFileTypeService fileTypeService,
            IFileService fileService,
            ISettingService settingService,
            IPageComponentService pageComponentService,
            IMenuService menuService,
            IPageService pageService,
            IUserService userService,
            ILogService logService,
            IContainerService containerService,
            IHttpClientFactory clientFactory,
            IAuthManager authManager,
            IHttpContextAccessor httpContextAccessor,
            ILogger<PublishController> logger,
            IUserOperationClaimRepository userOperationClaimRepository)
        {
            Configuration = configuration;
            _baseConfig = Configuration.GetSection("BaseConfig").Get<BaseConfig>();
            _proxyConfig = Configuration.GetSection("Proxy").Get<ProxyConfig>();
            _publishService = publishService;
            _pageService = pageService;
            _menuService = menuService;
            _pageComponentService = pageComponentService;
            _userService = userService;
            _settingService = settingService;
            _fileTypeService = fileTypeService;
            _fileService = fileService;
            _componentService = componentService;
            _logService = logService;
            _containerService = containerService;
            _operationClaimService = operationClaimService;
            _clientFactory = clientFactory;
            _authManager = authManager;
            _httpContextAccessor = httpContextAccessor;
            _logger = logger;
            _userOperationClaimRepository = userOperationClaimRepository;
        }

        #region Package Services
        // Paketlenmiş publish listesi
        [HttpGet("list")]
        [Authorize]
        public async Task<GenericResponse<PublishList>> List([FromQuery]int status = 0)
        {
            // Lists the stored packages whose status equals the query value and wraps each one in
            // a PackModel. The default status 0 selects packages that are neither approved nor
            // rejected. Every outcome is sent as a normal body: failures only leave success false
            // and set message, with no HTTP error code.
            GenericResponse<PublishList> response = new GenericResponse<PublishList>();
            // objects starts as an empty list, so a successful call that finds no packages returns
            // an empty array rather than null.
            PublishList publishList = new PublishList() { objects = new List<PackModel>() };
            try
            {
                // Auth'dan userid'yi al
                GenericResponse<int> currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                // Every package endpoint opens with the same three-step gate: a user id read from
                // the token, a user record, and a set USR_UsePublish flag. Each failing step
                // returns at once with only message set.
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                var user = _userService.GetById(currentUser.data);
                // A missing user and a user without the publish flag get the same message, so the
                // response does not tell which check failed.
                if (user == null || !user.Data.USR_UsePublish)
                {
                    response.message = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                    return response;
                }

                var packageResult = await _publishService.GetPackageListByStatusAsync(status);

                if (!packageResult.Success)
                {
                    response.message = packageResult.Message;
                    return response;
                }

                foreach (var package in packageResult.Data)
                {
                    PackModel packModel = new PackModel(package);

                    // This is one user lookup per package. When the lookup returns null, username
                    // keeps whatever value the PackModel constructor gave it.
                    var userInfo = _userService.GetById(package.PACK_UserID);
                    if(userInfo != null)
                    {
                        packModel.username = userInfo.Data.USR_Email;
                    }
                    
                    publishList.objects.Add(packModel);
                }

                // The flags and data are set only after every package has been converted. An
                // exception part-way through leaves success false and drops the partial list.
                publishList.status = true;
                response.success = true;
                response.data = publishList;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Publish/List");
                response.message = "Bir hata oluştu";
            }
            return response;
        }

        // Paketlenmiş publish ekleme
        [HttpPost("add")]
        [Authorize]
        public async Task<GenericResponse<object>> Add([FromBody] AddInput addInput)
        {
            // Stores a new package through AddPackageAsync and returns the service's Data
            // unchanged. The owner is the caller taken from the token, never a value inside
            // addInput.
            GenericResponse<object> response = new GenericResponse<object>();

            try
            {
                // Auth'dan userid'yi al
                GenericResponse<int> currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                var user = _userService.GetById(currentUser.data);
                if (user == null || !user.Data.USR_UsePublish)
                {
                    response.message = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                    return response;
                }

                var packageResult = await _publishService.AddPackageAsync(addInput, currentUser.data);

                if (!packageResult.Success)
                {
                    response.message = packageResult.Message;
                    return response;
                }

                response.success = true;
                response.data = packageResult.Data;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Publish/Add");
                response.message = "Bir hata oluştu";
            }
            return response;
        }

        // Tüm paketleri tip sırasına göre onaylama
        [HttpGet("approveallpackages")]
        [Authorize]
        public async Task<GenericResponse<object>> ApproveAll([FromQuery] int status = 0)
        {
            // Approves, one by one, every package of the given status, ordered by package type so
            // pages (type 1) go before menus, files, settings, components and containers. The
            // packages are split into successPackages and errorPackages. success is true only when
            // no package failed, and that includes the case of no packages at all.
            GenericResponse<object> response = new GenericResponse<object>();
			GenericResponse<int> currentUser;
            ServiceResult<User> user;
            ServiceResult<List<Package>> packageResult;
            try
            {
				// Auth'dan userid'yi al
                currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
				if (!currentUser.success)
				{
					response.message = "Kullanıcı bulunamadı";
					return response;
				}

				user = _userService.GetById(currentUser.data);
				if (user == null || !user.Data.USR_UsePublish)
				{
					response.message = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
					return response;
				}
				packageResult = await _publishService.GetPackageListByStatusAsync(status);
				if (!packageResult.Success)
				{
					response.message = packageResult.Message;
					return response;
				}

                //sayfalar önce onaylanacak
                List<PackModel> packages = packageResult.Data.Select(p => new PackModel(p)).ToList();
                // OrderBy is stable, so packages of the same type keep the order in which the
                // service returned them.
                packages = packages.OrderBy(t => t.type).ToList();
                List<PackModel> successPackages = new List<PackModel>();
                List<PackModel> errorPackages = new List<PackModel>();

                //tüm paketleri sırayla onaylıyorum
                try 
                {       
                    foreach (var item in packages)
                    {
                        // Each call repeats the token and permission checks inside ApproveAsync
                        // and always uses approve (type 1), whatever status was used to select the
                        // packages. Any result with success false, including a failed check, puts
                        // the package in errorPackages.
                        var approved = await ApproveAsync(new ApproveInput() { id = item.id, type = 1 });
                        (approved.success ? successPackages : errorPackages).Add(item);
                    }
                }
                catch (Exception ex)
                {
                    // If an exception escapes the loop, every package not yet placed in either
                    // list is moved to errorPackages, so the two lists always cover all packages.
                    // For example, with five packages and a throw on the third, the first two are
                    // already sorted and the third, fourth and fifth become errors.
                    packages.FindAll(t => !successPackages.Concat(errorPackages).Any(x => x.id == t.id)).ForEach(t => errorPackages.Add(t));
                    _logger.LogError(ex, "Error in ApproveAll foreach");
                }
                // An empty package list gives success true and two empty lists.
                response.success = !errorPackages.Any();
                response.data = new
                {
                    successPackages = successPackages,
                    errorPackages = errorPackages
                };

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Publish/ApproveAll");
                response.message = "Bir hata oluştu";
            }
            return response;
        }

        // Paketlenmiş publish onaylama
        [HttpPost("approve")]
        [Authorize]
        public async Task<GenericResponse<SyncResult<object>>> Approve(ApproveInput input)
		{
            // Thin HTTP entry point. ApproveAll calls ApproveAsync directly, so both paths share
            // the same logic and the same per-call permission check.
            return await ApproveAsync(input);
        }
        /// <summary>
        /// Acts on one package according to input.type. 0 rejects it locally. -1 withdraws an
        /// approval by sending NextServer the previous approved snapshot of the same item, or this
        /// snapshot with its status forced to 0. 1 sends this snapshot to NextServer and, only if
        /// the reply reports success, marks the package approved. Any other type returns success
        /// false with an unchanged false result.
        /// </summary>
        private async Task<GenericResponse<SyncResult<object>>> ApproveAsync(ApproveInput input)
        {
            GenericResponse<SyncResult<object>> response = new GenericResponse<SyncResult<object>>();
            // result stays at status false unless a parsed NextServer reply replaces it. An empty
            // reply, or a PACK_Type with no matching branch, therefore counts as a failure.
            SyncResult<object> result = new SyncResult<object>() { status = false };

            try
            {
                // Auth'dan userid'yi al
                GenericResponse<int> currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                var getCurrentUser = _userService.GetById(currentUser.data);
                if (getCurrentUser == null || !getCurrentUser.Data.USR_UsePublish)
                {
                    response.message = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                    return response;
                }

                var packageResult = await _publishService.GetPackageByIdAsync(input.id);
                if (!packageResult.Success || packageResult.Data is null)
                {
                    response.message = "Paket bulunamadı!";
                    return response;
                }

                var pack = packageResult.Data;

                // These configured values are passed to HttpPostClient as its token and username
                // arguments. The helper logs in by itself and sends the token from that login, so
                // these arguments do not decide the credentials NextServer sees.
                string publishusername = _baseConfig.UploadPathUsername;
                string publishpassword = _baseConfig.UploadPathPassword;
                string nextServer = _baseConfig.NextServer;

                // Reddetme işlemi - her tip için ortak tek dal
                if (input.type == 0)
                {
                    // Rejection only writes status -1 to the local package. Nothing is sent to
                    // NextServer for any package type, so content that is already published stays
                    // in place.
                    pack.PACK_Status = -1;
                    await _publishService.UpdatePackageAsync(pack);
                    result.status = true;
                    result.data = "Paket red edildi.";
                    response.success = true;
                    response.data = result;
                    return response;
                }

                // Onaydan geri çekme işlemi - her tip için ortak tek dal
                if (input.type == -1)
                {
					// Withdrawal works per type in the same way. It looks up the last approved
					// package of the same item and re-publishes that snapshot, which rolls
					// NextServer back to it.
					if (pack.PACK_Type == 1)
                    {
                        //Sayfa için bir önceki paket bilgisini al
                        ServiceResult<Package> lastApprovedPack = await _publishService.GetLastApprovedPackageByPageIdAsync(pack.PACK_PageID.GetValueOrDefault());
						Package restorePack;
                        // When the item has no earlier approved package, the current snapshot is
                        // sent again with its model status set to 0, so NextServer receives the
                        // item in a passive state instead of a removal.
                        if (lastApprovedPack.Data is null)
                        {
                            PageModel passivePage = JsonConvert.DeserializeObject<PageModel>(pack.PACK_Object);
                            passivePage.status = 0;

                            // Only PACK_Object of restorePack receives the passive JSON. pack is
                            // the entity whose approval fields are reset afterwards.
                            restorePack = new Package(pack);
                            restorePack.PACK_Object = JsonConvert.SerializeObject(passivePage);
                        }
                        else restorePack = lastApprovedPack.Data;

                        // Both branches end as a serialised PageModel in restorePack, so a single
                        // deserialise-and-post path serves the earlier snapshot and the passive
                        // copy alike.
                        PageModel page = JsonConvert.DeserializeObject<PageModel>(restorePack.PACK_Object);
                        // isPublishPackage is not set here, so a master NextServer applies the
                        // rolled-back page itself but does not forward it to its siblings.
                        string serverResp = HttpPostClient(nextServer + "/publish/syncpage", page, publishusername, publishpassword);
                        if (!string.IsNullOrEmpty(serverResp))
                            result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);

                        //Başarı durumunda paket bilgisini güncelle
                        if (result.status)
                        {
                            pack.PACK_ApproveUserID = null;
                            pack.PACK_ApproveDate = null;
                            pack.PACK_Status = 0;
                            result.data = "Paket geri çekildi ve onaysız hale getirildi.";
                            await _publishService.UpdatePackageAsync(pack);
                        }
                    }
					else if (pack.PACK_Type == 2)
					{
						//Menü için bir önceki paket bilgisini al
						ServiceResult<Package> lastApprovedPack = await _publishService.GetLastApprovedPackageByMenuIdAsync(pack.PACK_MenuID.GetValueOrDefault());
						Package restorePack;
						// Menu withdrawal mirrors the page case, using MenuModel, the menu id and
						// the syncMenu route.
						if (lastApprovedPack.Data is null)
						{
							MenuModel passiveMenu = JsonConvert.DeserializeObject<MenuModel>(pack.PACK_Object);
							passiveMenu.status = 0;

							restorePack = new Package(pack);
							restorePack.PACK_Object = JsonConvert.SerializeObject(passiveMenu);
						}
						else restorePack = lastApprovedPack.Data;

						MenuModel menu = JsonConvert.DeserializeObject<MenuModel>(restorePack.PACK_Object);
						string serverResp = HttpPostClient(nextServer + "/publish/syncMenu", menu, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
					else if (pack.PACK_Type == 3)
					{
						//Dosya için bir önceki paket bilgisini al
						ServiceResult<Package> lastApprovedPack = await _publishService.GetLastApprovedPackageByFileIdAsync(pack.PACK_FileID.GetValueOrDefault());
						Package restorePack;
						// File withdrawal mirrors the page case, using FileModel, the file id and
						// the syncfile route.
						if (lastApprovedPack.Data is null)
						{
							FileModel passiveFile = JsonConvert.DeserializeObject<FileModel>(pack.PACK_Object);
							passiveFile.status = 0;

							restorePack = new Package(pack);
							restorePack.PACK_Object = JsonConvert.SerializeObject(passiveFile);
						}
						else restorePack = lastApprovedPack.Data;

						FileModel file = JsonConvert.DeserializeObject<FileModel>(restorePack.PACK_Object);
						string serverResp = HttpPostClient(nextServer + "/publish/syncfile", file, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
					else if (pack.PACK_Type == 4)
					{
						//Ayar için bir önceki paket bilgisini al
						ServiceResult<Package> lastApprovedPack = await _publishService.GetLastApprovedPackageBySettingIdAsync(pack.PACK_SettingID.GetValueOrDefault());
						Package restorePack;
						// Setting withdrawal mirrors the page case, using SettingModel, the
						// setting id and the syncsetting route.
						if (lastApprovedPack.Data is null)
						{
							SettingModel passiveSetting = JsonConvert.DeserializeObject<SettingModel>(pack.PACK_Object);
							passiveSetting.status = 0;

							restorePack = new Package(pack);
							restorePack.PACK_Object = JsonConvert.SerializeObject(passiveSetting);
						}
						else restorePack = lastApprovedPack.Data;

						SettingModel setting = JsonConvert.DeserializeObject<SettingModel>(restorePack.PACK_Object);
						string serverResp = HttpPostClient(nextServer + "/publish/syncsetting", setting, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
					else if (pack.PACK_Type == 5)
					{
						//Bileşen için bir önceki paket bilgisini al
						ServiceResult<Package> lastApprovedPack = await _publishService.GetLastApprovedPackageByPcomIdAsync(pack.PACK_PcomID.GetValueOrDefault());
						Package restorePack;
						// Component withdrawal mirrors the page case, using PcomModel, the
						// component id and the syncpcom route.
						if (lastApprovedPack.Data is null)
						{
							PcomModel passivePcom = JsonConvert.DeserializeObject<PcomModel>(pack.PACK_Object);
							passivePcom.status = 0;

							restorePack = new Package(pack);
							restorePack.PACK_Object = JsonConvert.SerializeObject(passivePcom);
						}
						else restorePack = lastApprovedPack.Data;

						PcomModel pcom = JsonConvert.DeserializeObject<PcomModel>(restorePack.PACK_Object);
						string serverResp = HttpPostClient(nextServer + "/publish/syncpcom", pcom, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
                    // A successful rollback returns the package to status 0 and clears its
                    // approver and date, so it can be approved again later. A container package
                    // (type 6) matches no withdrawal branch, so for it result stays false and the
                    // package is left unchanged.
                    if (result.status)
                    {
                        pack.PACK_ApproveUserID = null;
                        pack.PACK_ApproveDate = null;
                        pack.PACK_Status = 0;
                        result.data = "Paket geri çekildi ve onaysız hale getirildi.";
                        await _publishService.UpdatePackageAsync(pack);
                    }
                    response.success = result.status;
                    response.data = result;
                    return response;
                }

                // Onaylama işlemi - her tip için ortak tek dal
                if (input.type == 1)
                {
					// Approval sets isPublishPackage on page, menu, file and component models
					// before posting, so a master NextServer also forwards them to its siblings.
					// Settings and containers are posted without that flag, and their receiving
					// endpoints never forward.
					if (pack.PACK_Type == 1) // type=1
					{
						PageModel page = JsonConvert.DeserializeObject<PageModel>(pack.PACK_Object);
						page.isPublishPackage = true;
						string serverResp = HttpPostClient(nextServer + "/publish/syncpage", page, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
					else if (pack.PACK_Type == 2) //type=2
					{
						MenuModel menu = JsonConvert.DeserializeObject<MenuModel>(pack.PACK_Object);
						menu.isPublishPackage = true;
						string serverResp = HttpPostClient(nextServer + "/publish/syncMenu", menu, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
					else if (pack.PACK_Type == 3) //type=3 
					{
						FileModel file = JsonConvert.DeserializeObject<FileModel>(pack.PACK_Object);
						file.isPublishPackage = true;
						string serverResp = HttpPostClient(nextServer + "/publish/syncfile", file, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
					else if (pack.PACK_Type == 4) //type=4
					{
						SettingModel setting = JsonConvert.DeserializeObject<SettingModel>(pack.PACK_Object);
						string serverResp = HttpPostClient(nextServer + "/publish/syncsetting", setting, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
					else if (pack.PACK_Type == 5) //type=5
					{
						PcomModel pcom = JsonConvert.DeserializeObject<PcomModel>(pack.PACK_Object);
						pcom.isPublishPackage = true;
						string serverResp = HttpPostClient(nextServer + "/publish/syncpcom", pcom, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
					else if (pack.PACK_Type == 6) //type=6
					{
						PContainerModel container = JsonConvert.DeserializeObject<PContainerModel>(pack.PACK_Object);
						string serverResp = HttpPostClient(nextServer + "/publish/synccontainer", container, publishusername, publishpassword);
						if (!string.IsNullOrEmpty(serverResp))
							result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
					// Only a successful reply records the approver, the server's local time and
					// status 1. On failure the package is left untouched, and the remote result,
					// with its error text, is returned to the caller.
					if (result.status)
					{
						pack.PACK_ApproveUserID = getCurrentUser.Data.USR_ID;
						pack.PACK_ApproveDate = DateTime.Now;
						pack.PACK_Status = 1;
						result.data = "Paket başarıyla onaylandı.";
						await _publishService.UpdatePackageAsync(pack);
					}
					response.success = result.status;
                    response.data = result;
                    return response;
                }

                // Default dönüş
                response.data = result;
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Publish/Approve");
                // Unlike the other endpoints in this controller, this one puts the exception text
                // into the returned message.
                response.message = $"Bir hata oluştu: {ex.Message}";
                return response;
            }
        }

        // Paketlenmiş publish preview listesi
        [HttpGet("getprevpacklist")]
        [Authorize]
        public async Task<GenericResponse<PublishList>> GetPrevPackageList([FromQuery] int status = 0)
        {
            // Reads the package list of the previous CMS at PrevCMSUrl. It logs in there with the
            // upload credentials, calls publish/list with the returned token, and passes on the
            // data part of that reply.
            GenericResponse<PublishList> response = new GenericResponse<PublishList>();
            // When the previous CMS returns no text, this default object is returned as it is,
            // with status false and objects left unset.
            PublishList publishList = new PublishList();
            
            try 
            {
                // Auth'dan userid'yi al
                GenericResponse<int> currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                var user = _userService.GetById(currentUser.data);
                if (user == null || !user.Data.USR_UsePublish)
                {
                    response.message = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                    return response;
                }

                string site = _baseConfig.PrevCMSUrl;
                string userToken = "";

                // Login işlemi
                var loginUser = new
                {
                    username = _baseConfig.UploadPathUsername,
                    password = _baseConfig.UploadPathPassword,
                    dil = ""
                };

                // HTTP Client ile login
                var loginJson = JsonConvert.SerializeObject(loginUser);
                var content = new StringContent(loginJson, Encoding.UTF8, "application/json");
                
                using var client = _clientFactory.CreateClient("HttpClientWithSSLUntrusted");
                var loginResponse = await client.PostAsync(site + "/auth/login", content);
                var loginResult = await loginResponse.Content.ReadAsStringAsync();
                // Only Data.Token of the login reply is read. A reply without Data throws here and
                // ends in the generic error message.
                var loginObj = JsonConvert.DeserializeObject<LoginResponse>(loginResult);
                userToken = loginObj.Data.Token;

                // The token goes out as a Bearer header because HttpGetClient gets no username or
                // password.
                string serverResp = HttpGetClient($"{site}/publish/list", userToken);

                if (!string.IsNullOrEmpty(serverResp))
                {
                    publishList = JsonConvert.DeserializeObject<GenericResponse<PublishList>>(serverResp).data;
                    publishList.status = true;
                }

                // success is true even when the reply was empty. publishList.status is what tells
                // the caller whether any data arrived.
                response.success = true;
                response.data = publishList;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Publish/GetPrevPackageList");
                response.message = "Bir hata oluştu";
            }
            return response;
        }

        /// <summary>
        /// Returns one package only while its status is 0. Approved and rejected packages answer as
        /// not found. SyncPrevPackage on another server reads packages through this route, so only
        /// packages still at status 0 can be copied from here.
        /// </summary>
        [HttpGet("getpackdetail")]
        [Authorize]
        public async Task<GenericResponse<PackageDetail>> GetPackageDetail([FromQuery] int packID)
        {
            GenericResponse<PackageDetail> response = new GenericResponse<PackageDetail>();
            PackageDetail packageDetail = new PackageDetail();
            try
            {
                // Auth'dan userid'yi al
                GenericResponse<int> currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                var getCurrentUser = _userService.GetById(currentUser.data);
                if (getCurrentUser == null || !getCurrentUser.Data.USR_UsePublish)
                {
                    response.message = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                    return response;
                }

                var packageResult = await _publishService.GetPackageByIdAsync(packID);
                if (!packageResult.Success || packageResult.Data is null || packageResult.Data.PACK_Status != 0) 
                {
                    response.message = "Paket bulunamadı!";
                    return response;
                }

                packageDetail.status = true;
                packageDetail.package = packageResult.Data;
                response.success = true;
                response.data = packageDetail;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Publish/GetPackageDetail");
                response.message = "Bir hata oluştu";
            }
            return response;
        }

        /// <summary>
        /// Copies one package from the previous CMS into this server. It logs in at PrevCMSUrl,
        /// fetches the package through that server's getpackdetail, applies the snapshot here
        /// through the local POST sync methods, logs the sync, and then asks the previous CMS to
        /// mark the package approved. When CMSType equals toslatest, the package is also stored
        /// here as a new package owned by the caller.
        /// </summary>
        [HttpPost("syncprevpackage")]
        [Authorize]
        public async Task<GenericResponse<SyncResult<object>>> SyncPrevPackage(SyncRequest req)
        {
            var response = new GenericResponse<SyncResult<object>>();
            SyncResult<object> result = new SyncResult<object>();
            try
            {
                // Auth'dan userid'yi al
                GenericResponse<int> currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                var user = _userService.GetById(currentUser.data);
                if (user == null || !user.Data.USR_UsePublish)
                {
                    response.message = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                    return response;
                }

                string site = _baseConfig.PrevCMSUrl;
                string userToken = "";

                // Login işlemi
                var loginUser = new
                {
                    username = _baseConfig.UploadPathUsername,
                    password = _baseConfig.UploadPathPassword,
                    dil = ""
                };

                // HTTP Client ile login
                var loginJson = JsonConvert.SerializeObject(loginUser);
                var content = new StringContent(loginJson, Encoding.UTF8, "application/json");
                
                using (var client = _clientFactory.CreateClient("HttpClientWithSSLUntrusted"))
                {
                    // The token from this login is used for both getpackdetail and
                    // updatepackagestatus on the previous CMS.
                    var loginResponse = client.PostAsync(site + "/auth/login", content).Result;
                    var loginResult = loginResponse.Content.ReadAsStringAsync().Result;
                    var loginObj = JsonConvert.DeserializeObject<LoginResponse>(loginResult);
                    userToken = loginObj.Data.Token;
                }

                // Paket detayını al
                string packDetailResp = HttpGetClient($"{site}/publish/getpackdetail?packID={req.packID.ToString()}", userToken);
                
                // req.packID is an id on the previous CMS and is used there, never looked up
                // locally.
                if (!string.IsNullOrEmpty(packDetailResp)) 
                {
                    var packDetail = JsonConvert.DeserializeObject<GenericResponse<PackageDetail>>(packDetailResp).data;
                    // An empty reply, a null detail, or a package the previous CMS will not return
                    // (any status other than 0) leaves success false with no message.
                    if (packDetail != null && packDetail.status && packDetail.package != null)
                    {
                        int id = 0;
                        Package package = packDetail.package;
                        
                        if(package.PACK_Type == 1) //Sayfalar
                        {
                            id = (int)package.PACK_PageID;

                            PageModel page = JsonConvert.DeserializeObject<PageModel>(package.PACK_Object);
                            page.isPublishPackage = true;
                            // The local receivers run with this request's token, so the caller
                            // must also pass their publish-flag check. isPublishPackage lets a
                            // master forward the copy to its siblings.
                            response.data = SyncPage(page);
                        }
						else if (package.PACK_Type == 2) //Menüler
						{
							id = (int)package.PACK_MenuID;

							MenuModel menu = JsonConvert.DeserializeObject<MenuModel>(package.PACK_Object);
							menu.isPublishPackage = true;
							response.data = await SyncMenu(menu);
						}
						else if (package.PACK_Type == 3) //Dosyalar
						{
							id = (int)package.PACK_FileID;

							FileModel file = JsonConvert.DeserializeObject<FileModel>(package.PACK_Object);
							file.isPublishPackage = true;
							response.data = await SyncFile(file);
						}
						else if (package.PACK_Type == 4) //Ayarlar
						{
							id = (int)package.PACK_SettingID;

							SettingModel setting = JsonConvert.DeserializeObject<SettingModel>(package.PACK_Object);
							response.data = await SyncSetting(setting);
						}
						else if (package.PACK_Type == 5) //Components
						{
							id = (int)package.PACK_PcomID;

							PcomModel pcom = JsonConvert.DeserializeObject<PcomModel>(package.PACK_Object);
							pcom.isPublishPackage = true;
							response.data = await SyncPcom(pcom);
						}
						else if (package.PACK_Type == 6)  //PageContainer
						{
							id = (int)package.PACK_ContainerID;

							PContainerModel pageContainer = JsonConvert.DeserializeObject<PContainerModel>(package.PACK_Object);
							response.data = await SyncContainer(pageContainer);

                        }
						// data is null when PACK_Type matched no branch, and that counts as
						// failure. Logging, the optional local package and the remote status
						// update run only after a successful local sync.
						response.success = response.data?.status == true;
						if (response.success) {

                            string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                            // The sync request itself is stored as the log payload, under
                            // LogType.Packages and the caller's id.
                            _logService.AddLog(user.Data.USR_ID.ToString(), "PACKAGE", "SYNC", null, true, LogType.Packages, userIp, null, req);
                            string addPackError = "";
                            // The fetched entity is stored again with the caller as owner. If that
                            // throws, the sync is not undone; a note with the exception text is
                            // appended to the message instead.
                            if(_baseConfig.CMSType == "toslatest")
                            {
								try
								{
									package.PACK_UserID = user.Data.USR_ID;
									ServiceResult<Package> addPackResult = await _publishService.AddPackageObjAsync(package);
								}
                                catch(Exception ex)
								{
                                    addPackError =  "Paket eşitlendi, yeni paket oluşturmada hata." + ex.Message;
								}
							}
                            
                            // Durumu güncelle
                            string updateResp = HttpPostClient($"{site}/publish/updatepackagestatus", req, userToken, "", "", site);
                            if (!string.IsNullOrEmpty(updateResp))
                            {
                                response.data = JsonConvert.DeserializeObject<SyncResult<object>>(updateResp);
                            }
							// addPackError is empty unless storing the local package threw.
							response.message = response.message + addPackError;
						}
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Publish/SyncPrevPackage");
                response.message = "Bir hata oluştu";
            }
            return response;
        }

        /// <summary>
        /// Marks a local package approved (status 1, the server's local time) without sending it
        /// anywhere. PACK_ApproveUserID is not changed. SyncPrevPackage on another server calls
        /// this route after copying the package from here.
        /// </summary>
        [HttpPost("updatepackagestatus")]
        [Authorize]
        public async Task<GenericResponse<SyncResult<object>>> UpdatePackageStatus(SyncRequest req)
        {
            var response = new GenericResponse<SyncResult<object>>();
            SyncResult<object> result = new SyncResult<object>();
            try
            {
                GenericResponse<int> currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                var getCurrentUser = _userService.GetById(currentUser.data);
                if (getCurrentUser == null || !getCurrentUser.Data.USR_UsePublish)
                {
                    response.message = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                    return response;
                }

                var packageResult = await _publishService.GetPackageByIdAsync(req.packID);
                if (!packageResult.Success || packageResult.Data is null)
                {
                    response.message = "Paket bulunamadı!";
                    return response;
                }

                var package = packageResult.Data;
                package.PACK_ApproveDate = DateTime.Now;
                package.PACK_Status = 1;
                await _publishService.UpdatePackageAsync(package);
                result.status = true;
                result.data = "Paket başarıyla onaylandı.";
                response.success = true;
                response.data = result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Publish/UpdatePackageStatus");
                response.message = "Bir hata oluştu";
            }

            return response;
        }

        #endregion

        #region Pages

        /// <summary>
        /// Publishes one menu to NextServer. It rebuilds a MenuModel, with submenus, from the full
        /// menu list and posts it to publish/syncmenu there. A caller without the publish flag
        /// causes an admin notification instead.
        /// </summary>
        [Authorize]
        [HttpGet("syncmenu")]
        public async Task<SyncResult<object>> SyncMenu(int id = 0, string note = "")
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;
            var credentails = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");

            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(credentails);
            // ReadJwtToken only parses the bearer token. First throws when there is no email
            // claim, and nothing in this method catches that.
            var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

            User user = _userService.GetByMail(mail); 
            // USR_UsePublish decides between publishing and notifying the admins. A refused
            // attempt is logged with a failure flag and the menu id.
            if (!user.USR_UsePublish)
            {
                string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                _logService.AddLog(user.USR_ID.ToString(), "MNU_MENU", "PUBLISH", id, false, LogType.Menu, userIp, new { message = "Yayın izni yok." }, null);
                // Here status stays false and the notification result sits inside data. The
                // setting, file and page GET endpoints return the notification result itself.
                result.data = await SendAdminNotificationForPublish(id, user, PublishType.Menu, note);
                return result;
            }
            MenuModel menu = new MenuModel();
            var _menu = _menuService.GetById(id).Data;
            if (_menu != null)
            {
                // The whole menu list is passed so the model constructor can attach submenus. A
                // null list becomes an empty one.
                var getlist = await _menuService.GetList();
                menu = new MenuModel(_menu, getlist.Data ?? new List<Dashboard.Backend.DAL.Entity.Menu>());

                string nextServer = _baseConfig.NextServer;
                if (!string.IsNullOrEmpty(nextServer))
                {
                    string url = "";
                    // The slash check gives exactly one slash between NextServer and the route,
                    // with or without a trailing slash in the setting.
                    if (nextServer.EndsWith("/")) url = nextServer + "publish/syncmenu";
                    else url = nextServer + "/publish/syncmenu";
                    // The request token is passed on, but HttpPostClient replaces it with the
                    // token from its own login at NextServer.
                    string serverResp = HttpPostClient(url, menu, credentails);
                    
                    if (!string.IsNullOrEmpty(serverResp))
                    {
                        string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                        // A log entry is written whenever any reply text came back, before it is
                        // parsed and whether or not the remote sync succeeded.
                        _logService.AddLog(user.USR_ID.ToString(), "MNU_MENU", "PUBLISH", null, false, LogType.Menu, userIp, null, menu);
                        result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
                    }
                } 
            }
            else result.error = Messages.ContentNotFound;
            // A missing menu returns ContentNotFound. An empty NextServer setting returns status
            // false with no error at all.
            return result;
        }

        /// <summary>
        /// Receives a menu tree and replaces the local copy. It deletes the stored menu and all its
        /// descendants, inserts the posted menu and its submenus with their original ids, and, on a
        /// master, forwards a package-originated menu to every sibling.
        /// </summary>
        [Authorize]
        [HttpPost("syncmenu")]
        public async Task<SyncResult<object>> SyncMenu(MenuModel menu)
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;
            // Starts with the generic error, so a tree that yields no insert script still reports
            // a failure.
            result.error = Messages.Error;
            if (!UsesPublish())
            {
                result.error = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                return result;
            }

            // A child menu is refused while its parent does not exist locally, so parent menus
            // must be published first.
            if (menu.parentID is not null)
            {
                var parentMenu = _menuService.GetById(menu.parentID.Value);
                if (parentMenu.Data is null)
                {
                    result.status = false;
                    result.error = Messages.PublishNotConfirmedParent;
                    return result;
                }
            }
            try
            {
                string lastScript = "";

                var _deletes = new System.Text.StringBuilder();
				// The deletes run as a separate command ahead of the insert script; the two are
				// not sent as one batch.
				DeleteMenu(menu.id, _deletes);
                string command = _deletes.ToString();
                if (!string.IsNullOrEmpty(command))
                {
                    await _publishService.CommandAsync(command);
                }

                var _inserts = new System.Text.StringBuilder();
                // MenuAdd writes a parent before its submenus, so each parent row comes before its
                // children in the script.
                MenuAdd(menu,_inserts, _baseConfig, _proxyConfig);
                if (_inserts.Length > 0) 
                {
                    // IDENTITY_INSERT is switched on around the batch so the rows keep the ids
                    // from the sending server, and menu ids match across servers.
                    lastScript += $"SET IDENTITY_INSERT [dbo].[MNU_MENU] ON; {_inserts.ToString()} SET IDENTITY_INSERT [dbo].[MNU_MENU] OFF;";
                }

                if (!string.IsNullOrWhiteSpace(lastScript))
                {
                    var cmd = await _publishService.CommandAsync(lastScript);
                    result.status = cmd.Success;
                    result.error = cmd.Message;
                }
            }
            catch (Exception ex)
            {
                result.error = ex.Message;
                result.status = false;
            }

            try
            {
                // IsMaster is compared with the string true. isPublishPackage is cleared before
                // forwarding, so a sibling applies the menu without forwarding it again.
                if (_baseConfig.IsMaster == "true" && menu.isPublishPackage)
                {
                    var servers = _baseConfig.SiblingServers;
                    // SiblingServers is a comma-separated list of base addresses, and each entry
                    // is used exactly as written.
                    List<string> serverList = servers.Split(',').ToList();
                    string username = _baseConfig.UploadPathUsername;
                    string password = _baseConfig.UploadPathPassword;
                    menu.isPublishPackage = false;
                    foreach (var server in serverList)
                    {
                        string serverResp = HttpPostClient(server + "/publish/syncMenu", menu, username, password);
                        if (!string.IsNullOrEmpty(serverResp))
                        {
                            // Each sibling reply overwrites result, so the returned status and
                            // error belong to the last sibling that answered, not to the local
                            // command.
                            result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while forwarding keeps the current result and appends the sibling
                // list and the exception message to error.
                result.error = result.error + " siblings hata : " + _baseConfig.SiblingServers + " hata : " + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Appends the insert script for a menu and then, recursively and in list order, for each
        /// submenu. The result is a depth-first, parent-first script.
        /// </summary>
        [NonAction]
        private void MenuAdd(MenuModel menu, StringBuilder _inserts, BaseConfig _config, ProxyConfig _proxyConfig)
        {
            _inserts.Append(MenuModel.InsertScriptFromMenuModel(menu, _config, _proxyConfig));

            if (menu.submenus != null && menu.submenus.Count > 0)
            {
                foreach (var submenu in menu.submenus)
                {
                    MenuAdd(submenu, _inserts, _config, _proxyConfig);
                }
            }
        }

        //mnu_menu
        [NonAction]
        private void DeleteMenu(int id, StringBuilder _deletes)
        {
            // Appends delete scripts for a menu and all its descendants. Each recursive call reads
            // the menu list again through the publish service.
            var menuList = _publishService.GetMenuList().Data;

            Menu _menu = menuList.FirstOrDefault(t => t.MNU_ID == id);
            // An id that does not exist locally adds nothing, so publishing a menu for the first
            // time has no delete step.
            if (_menu is null)
            {
                return;
            }

            var subMenus = menuList.Where(x => x.MNU_ParentID == _menu.MNU_ID).ToList();
            // Descendants are appended before their ancestor, so the script removes the deepest
            // rows first.
            foreach (var submenu in subMenus)
            {
                DeleteMenu(submenu.MNU_ID, _deletes);
            }

            var fullMenus = MenuModel.DeleteScriptFromMNU_MENU(_menu.MNU_ID);
            _deletes.Append(fullMenus);
        }

        /// <summary>
        /// Same flow as the menu GET for one setting: a SettingModel is posted to
        /// publish/syncsetting on NextServer, and a refused caller triggers the setting
        /// notification.
        /// </summary>
        [Authorize]
        [HttpGet("syncsetting")]
        public async Task<SyncResult<object>> SyncSetting(int id = 0, string note = "")
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;
            var credentails = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");

            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(credentails);
            var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

            User user = _userService.GetByMail(mail);
            if (!user.USR_UsePublish)
            {
                string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                _logService.AddLog(user.USR_ID.ToString(), "SET_SETTING", "PUBLISH", id, false, LogType.Page, userIp, null, new { message = "Yayın izni yok" });
                // Unlike the menu endpoint, the notification result replaces result itself, so its
                // status is what the caller sees.
                result = await SendAdminNotificationForPublish(id, user, PublishType.Setting, note);
                return result;
            }

            // GetById is asynchronous here, and its Result is read directly inside this async
            // method.
            var setting = _settingService.GetById(id).Result.Data;
            if (setting != null)
            {
                SettingModel settingModel = new SettingModel(setting);
                string nextServer = _baseConfig.NextServer;
                if (!string.IsNullOrEmpty(nextServer))
                {
                    string url = "";
                    if(nextServer.EndsWith("/")) url = nextServer + "publish/syncsetting";
                    else url = nextServer + "/publish/syncsetting";
                    string serverResp = HttpPostClient(url, settingModel, credentails);
                    if (!string.IsNullOrEmpty(serverResp))
                    {
                        string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                        _logService.AddLog(user.USR_ID.ToString(), "SET_SETTING", "PUBLISH", null, false, LogType.Setting, userIp, null, settingModel);
                        result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
                    }
                }
            }
            else result.error = Messages.ContentNotFound;
            return result;
        }

        /// <summary>
        /// Replaces one local setting. It deletes the row with the posted id if the service finds
        /// one, then inserts the posted setting with its id. Settings are never forwarded to
        /// siblings.
        /// </summary>
        [Authorize]
        [HttpPost("syncsetting")]
        public async Task<SyncResult<object>> SyncSetting(SettingModel setting)
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;
            if (!UsesPublish())
            {
                result.error = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                return result;
            }
            try
            {
                // A null setting skips every step and returns status false with no error.
                if (setting is not null)
                {
                    string lastScript = "";
					var existingSetting = await _settingService.GetById(setting.id);
                    // The delete runs as its own command, and only when the service reports the
                    // setting as found.
                    if (existingSetting.Success && existingSetting is not null)
                    {
						string _deleteComed = SettingModel.DeleteScriptFromSET_SETTING(existingSetting.Data.SET_ID);
                        if (!string.IsNullOrEmpty(_deleteComed))
                        {
							await _publishService.CommandAsync(_deleteComed);
						}
                    }

                    // The insert is wrapped in IDENTITY_INSERT so the setting keeps the sender's
                    // id. Its command result becomes this endpoint's status and error.
                    string _insertedSetting = SettingModel.InsertScriptFromSettingModel(setting, _baseConfig);
                    if (!string.IsNullOrEmpty(_insertedSetting))
                    {
                        lastScript += $"SET IDENTITY_INSERT [dbo].[SET_SETTING] ON; {_insertedSetting} SET IDENTITY_INSERT [dbo].[SET_SETTING] OFF;";

                        var cmd = await _publishService.CommandAsync(lastScript);
                        result.status = cmd.Success;
                        result.error = cmd.Message;
                    }
                }
            }
            catch (Exception ex)
            {
                result.error = ex.Message;
                result.status = false;
            }

            return result;
        }

        /// <summary>
        /// Same flow as the menu GET for one file: a FileModel is posted to publish/syncfile on
        /// NextServer, and a refused caller triggers the file notification.
        /// </summary>
        [Authorize]
        [HttpGet("syncfile")]
        public async Task<SyncResult<object>> SyncFile(int id = 0, string note = "")
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;
            var credentails = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");

            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(credentails);
            var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

            User user = _userService.GetByMail(mail);
            if (!user.USR_UsePublish)
            {
                string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                _logService.AddLog(user.USR_ID.ToString(), "FL_FILE", "PUBLISH", null, false, LogType.File, userIp, new { message = "Yayın izni yok." }, null);
                result = await SendAdminNotificationForPublish(id, user, PublishType.File, note);
                return result;
            }

            var file = _fileService.GetById(id).Data;
            if (file is not null)
            {
                FileModel fileModel = new FileModel(file);
                string nextServer = _baseConfig.NextServer;
                if (!string.IsNullOrEmpty(nextServer))
                {
					string url = "";
					if (nextServer.EndsWith("/")) url = nextServer + "publish/syncfile";
					else url = nextServer + "/publish/syncfile";
					string serverResp = HttpPostClient(url, fileModel, credentails);
                    if (!string.IsNullOrEmpty(serverResp))
                    {
                        string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                        // Unlike the menu and setting GET endpoints, this log entry carries a
                        // success flag of true.
                        _logService.AddLog(user.USR_ID.ToString(), "FL_FILE", "PUBLISH", null, true, LogType.File, userIp, null, fileModel);
                        result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
                    }
                }
            }
            else result.error = Messages.ContentNotFound;
            return result;
        }

        /// <summary>
        /// Replaces one local file row. It deletes any existing row with the posted id, adds the
        /// file type with its posted id when that type is missing here, inserts the file, and, on a
        /// master, forwards a package-originated file to every sibling. Progress is written to the
        /// log under a fixed user id and several fixed tags.
        /// </summary>
        [Authorize]
        [HttpPost("syncfile")]
        public async Task<SyncResult<object>> SyncFile(FileModel file)
        {
            SyncResult<object> result = new SyncResult<object>() { status = false, error = "Hata oluştu" };
            if (!UsesPublish())
            {
                result.error = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                return result;
            }

            try
            {
                // Kullanıcı IP'sini al - Response başlamadan al
                string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                // Logged only when isPublishPackage is false, which is the case for a file
                // forwarded by a master.
                if (!file.isPublishPackage) _logService.AddLog("30", "SIBLINGS", "SIBLINGS", null, true, LogType.File, userIp, null, file);

                // The delete runs as its own command, before the type and file inserts.
                var _file = _fileService.GetById(file.id);
                string deleteCommands = "";
                if (_file is not null && _file.Data is not null)
                {
                    deleteCommands = FileModel.DeleteScriptFromFL_FILE(_file.Data.FL_ID);
                    await _publishService.CommandAsync(deleteCommands);
                }

                if (file is not null)
                {
                    if (!file.isPublishPackage)  _logService.AddLog("30", "SIBLINGS1", "SIBLINGS1", null, true, LogType.File, userIp, null, file);
                    string _altercom = "";
					// The local type is looked up by typeModel.id. A missing type is inserted with
					// that id, with single quotes in its name doubled so it fits the SQL literal.
					var fileType = _fileTypeService.GetById(file.typeModel.id).Data;
                    if (fileType is null)
                    {
						_altercom += $"SET IDENTITY_INSERT [dbo].[FLT_FILETYPE] ON;"
								+ $"INSERT INTO [dbo].[FLT_FILETYPE] ([FLT_ID], [FLT_Name]) VALUES ({file.typeModel.id}, N'{file.typeModel.name?.Replace("'", "''")}');"
								+ $"SET IDENTITY_INSERT [dbo].[FLT_FILETYPE] OFF;";
					}
                   

                    // The type insert, if any, comes first in the same batch, so the file row
                    // follows the type it refers to.
                    string _insertedFile = FileModel.InsertScriptFromFileModel(file, _baseConfig, _proxyConfig);
                    if (!string.IsNullOrEmpty(_insertedFile))
                    {
                        _altercom += $"SET IDENTITY_INSERT [dbo].[FL_FILE] ON; {_insertedFile} SET IDENTITY_INSERT [dbo].[FL_FILE] OFF;";
                    }

                    if (!string.IsNullOrWhiteSpace(_altercom))
                    {
                        var cmd = await _publishService.CommandAsync(_altercom);
                        result.status = cmd.Success;
                        result.error = cmd.Message;
                    }
                }
            }
            catch (Exception ex)
            {
                // Both the message and the stack trace go back to the caller in error.
                result.error = ex.Message + "<-->" + ex.StackTrace;
                result.status = false;
            }

            try
            {
                // Same forwarding rule as the menu POST: the flag is cleared first, and the last
                // sibling reply becomes the result.
                if (_baseConfig.IsMaster == "true" && file.isPublishPackage)
                {
					string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
					if (file.isPublishPackage) _logService.AddLog("30", "SIBLINGS30", "SIBLINGS30", null, true, LogType.File, userIp, null, file);
					var servers = _baseConfig.SiblingServers;
                    List<string> serverList = servers.Split(',').ToList();
                    string username = _baseConfig.UploadPathUsername;
                    string password = _baseConfig.UploadPathPassword;
                    file.isPublishPackage = false;
                    foreach (var server in serverList)
                    {
                        _logService.AddLog("30", "SIBLINGS4", "SIBLINGS4", null, true, LogType.File, userIp, null, file);
                        string serverResp = HttpPostClient(server + "/publish/syncfile", file, username, password);
                        if (!string.IsNullOrEmpty(serverResp))
                        {
                            // Every sibling reply is also logged, together with the parsed result.
                            result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
                            _logService.AddLog("30", "SIBLINGS5", "SIBLINGS5", null, true, LogType.File, userIp, null, result);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result.error = result.error + " siblings hata : " + _baseConfig.SiblingServers + " hata :" + ex.Message + ex.StackTrace;
            }
            return result;
        }

        /// <summary>
        /// Publishes one page to NextServer as a PageModel built without the extra data that the
        /// three false flags of GetById leave out. userCheck is [BindNever], so an HTTP call always
        /// keeps the default true. SyncAllPage and SyncAllSubPage pass false to skip the e-mail
        /// lookup and the permission check.
        /// </summary>
        [Authorize]
        [HttpGet("syncpage")]
        public async Task<SyncResult<object>> SyncPage(int id = 0, [BindNever] bool userCheck = true, string note = "")
        {
            User user = null;
			SyncResult<object> result = new SyncResult<object>();
            result.status = false;
			var credentails = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");

			// With userCheck false, user stays null and this method writes no log entries.
			if (userCheck)
            {
                var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
                var jwtSecurityToken = handler.ReadJwtToken(credentails);
                var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

                user = _userService.GetByMail(mail);
                if (!user.USR_UsePublish)
                {
                    string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                    _logService.AddLog(user.USR_ID.ToString(), "PAG_PAGE", "PUBLISH", id, false, LogType.Page, userIp, null, new { message = "Yayın izni yok" });
                    result = await SendAdminNotificationForPublish(id, user, PublishType.Page, note);
					return result;
                }
            }

            // A failed service call returns its message. A successful call with no page returns
            // ContentNotFound.
            var _page = _pageService.GetById(id, false, false, false);
            if(!_page.Success)
            {
                result.error = _page.Message;
                return result;
            }

            var page = _page.Data;
            if (page != null)
            { 
                PageModel pageModel = new PageModel(page);
                string nextServer = _baseConfig.NextServer;
                if (!string.IsNullOrEmpty(nextServer))
                {
                    string url = "";
                    if(nextServer.EndsWith("/")) url = nextServer + "publish/syncpage";
                    else url = nextServer + "/publish/syncpage";
					string serverResp = HttpPostClient(url, pageModel, credentails);

                    if (!string.IsNullOrEmpty(serverResp))
                    {
                        // Only a checked caller has a user object, so internal calls publish
                        // without a log entry.
                        if (user != null)
                        {
                            string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                            _logService.AddLog(user.USR_ID.ToString(), "PAG_PAGE", "PUBLISH", id, true, LogType.Publish, userIp, null, pageModel);
                        }
                        result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
                }
            }
            else result.error = Messages.ContentNotFound;

            return result;
        }

        /// <summary>
        /// Applies a posted page locally. It rewrites language URLs from the previous UI address to
        /// UiDomain, refuses a page whose parent is missing, adds the page type if it is absent,
        /// then updates the existing page row or inserts a new one with its id. It is synchronous
        /// and is called directly by SyncPrevPackage.
        /// </summary>
        [Authorize]
        [HttpPost("syncpage")]
        public SyncResult<object> SyncPage(PageModel model)
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;
            if (!UsesPublish())
            {
                result.error = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                return result;
            }

			try
            {
                // An id of 0 is treated like a missing page.
                if (model is null || model.id.Equals(0))
                {
                    result.error = Messages.ContentNotFound;
                    return result;
                }

				// URLs are rewritten only when PrevUI and UiDomain are both configured, and only
				// for languages that have a URL.
				if (model.languages != null && model.languages.Any())
				{
					foreach (var language in model.languages)
					{
						if (!string.IsNullOrWhiteSpace(language.url) &&
							!string.IsNullOrWhiteSpace(_baseConfig.PrevUI) &&
							!string.IsNullOrWhiteSpace(_baseConfig.UiDomain))
						{
                            // Example: with PrevUI A and UiDomain B/, the URL A/tr/home becomes
                            // /tr/home, then tr/home, then B/tr/home. A URL that does not contain
                            // PrevUI is still prefixed with UiDomain.
                            language.url = language.url.Replace(_baseConfig.PrevUI, "");
                            if (language.url.StartsWith("//"))
							{
								language.url = language.url.Replace("//", "");
							}
							if (language.url.StartsWith("/"))
							{
								language.url = language.url.Substring(1);
							}
							if (_baseConfig.UiDomain.EndsWith("/"))
							{
								language.url = _baseConfig.UiDomain + language.url;
							}
							else
							{
								language.url = _baseConfig.UiDomain + "/" + language.url;
							}
						}
					}
				}


				// The parent must be found by the publish service's GetPageByID, or the page is
				// refused and nothing is written.
				if (model.parentId != null)
                {
                    var parentPage = _publishService.GetPageByID((int)model.parentId);
                    if (!parentPage.Success)
                    {
                        result.error = Messages.PublishNotConfirmedParent;
                        return result;
                    }
                }

                var _getExistedPage = _publishService.GetPageByID(model.id);
                string _altered = "";
                // A page type missing locally is inserted, with its own IDENTITY_INSERT block, in
                // the same batch and ahead of the page.
                var _getPgType = _publishService.GetPageType(model.typeId);
                if (!_getPgType.Success)
                {
                    _altered = "SET IDENTITY_INSERT [dbo].[PGT_PAGE_TYPE] ON;" + PageTypeModel.AddPageTypeQuery(model.typeModel) + "SET IDENTITY_INSERT [dbo].[PGT_PAGE_TYPE] OFF;";
                }
                // An existing page is updated in place instead of being deleted and reinserted.
                // The posted id therefore only needs IDENTITY_INSERT on the insert path.
                if (_getExistedPage.Success)
                {
                    _altered += PageModel.UpdatePageQuery(model);
                }
                else
                {
                    _altered += "SET IDENTITY_INSERT [dbo].[PAG_PAGE] ON;" + PageModel.AddPageQuery(model) + "SET IDENTITY_INSERT [dbo].[PAG_PAGE] OFF;";
                }
                if (!string.IsNullOrWhiteSpace(_altered))
                {
                    var cmd = _publishService.Command(_altered);
                    result.status = cmd.Success;
                    result.error = cmd.Message;
                }
            }
            catch (Exception ex)
            {
                result.status = false;
                result.error = ex.Message;
            }
            try
            {
                // Siblings receive the model after the URL rewrite, and the last sibling reply
                // replaces the local result.
                if (_baseConfig.IsMaster == "true" && model.isPublishPackage)
                {
                    var servers = _baseConfig.SiblingServers;
                    List<string> serverList = servers.Split(',').ToList();
                    string username = _baseConfig.UploadPathUsername;
                    string password = _baseConfig.UploadPathPassword;
                    model.isPublishPackage = false;
                    foreach (var server in serverList)
                    {
                        string serverResp = HttpPostClient(server + "/publish/syncpage", model, username, password);

                        if (!string.IsNullOrEmpty(serverResp))
                        {
                            result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result.error = result.error + " siblings hata : " + _baseConfig.SiblingServers + " hata :" + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Asks NextServer to set every component of a page to passive. If the publish service
        /// finds the page, it is rebuilt from the page service and posted to SyncPageForPassivePcom
        /// on NextServer. userCheck follows the same [BindNever] rule as SyncPage.
        /// </summary>
        [HttpGet("SyncPageForPassivePcom")]
        [Authorize]
        public async Task<SyncResult<object>> SyncPageForPassivePcom(int id = 0, int userid = 0, [BindNever] bool userCheck = true)
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;
            var credentails = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");
            if (userCheck)
            {
                var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
                var jwtSecurityToken = handler.ReadJwtToken(credentails);
                var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

                User user = _userService.GetByMail(mail);
                if (!user.USR_UsePublish)
                {
					string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
					_logService.AddLog(user.USR_ID.ToString(), "PAG_PAGE", "PUBLISH", id, false, LogType.Page, userIp, null, new { message = "Yayın izni yok" });
                    result = await SendAdminNotificationForPublish(id, user, PublishType.Page, "");
                    return result;
                }
            }
            
            // Returns status false at once only when both id and userid are 0. An id of 0 with a
            // non-zero userid goes on to the page lookup.
            if (id.Equals(0) && userid.Equals(0)) return result;

            // The page must be known to the publish service. Otherwise no request is made and
            // status false is returned without an error.
            var pageOk = _publishService.GetPageByID(id).Data;
            if (pageOk != null)
            {
                var _getPage = _pageService.GetById(id, false, false, false).Data;
                PageModel page = new PageModel(_getPage);

                string nextServer = _baseConfig.NextServer;
                string username = "";
                string password = "";
                if (!string.IsNullOrEmpty(nextServer))
                {
                    // The token, an empty username and an empty password are passed.
                    // HttpPostClient still logs in at NextServer by itself.
                    string serverResp = HttpPostClient(nextServer + "/publish/SyncPageForPassivePcom", page, credentails, username, password);

                    if (!string.IsNullOrEmpty(serverResp))
                    {
                        result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
						return result;
					}
                }
            }
            
            return result;
        }

        /// <summary>
        /// Receiving side of the passive-component request. After the same parent check as
        /// SyncPage, it sets PCOM_Status to 0 for every component of the page. Components are kept
        /// as rows, only their status changes.
        /// </summary>
        [HttpPost("SyncPageForPassivePcom")]
        [Authorize]
        public async Task<SyncResult<object>> SyncPageForPassivePcom(PageModel model)
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;
            if (!UsesPublish())
            {
                result.error = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                return result;
            }

            if (model is null || model.id.Equals(0))
            {
                result.error = "Page is null";
                return result;
            }

			if (model.parentId != null)
			{
				var parentPage = await _publishService.GetPageByIdAsync((int)model.parentId);
				if (parentPage.Data is null)
				{
					result.error = "Üst sayfası onaylanmayan bir sayfa yayına alınamaz, önce üst sayfasını onaylayınız!";
					return result;
				}
			}

            try
            {
                var page = await _publishService.GetPageByIdAsync(model.id);
                // The page id comes from the stored page, so the update touches only that page's
                // components. When the page is missing, the exception message becomes the error.
                var _altered = $"UPDATE [dbo].[PCOM_PAGE_COMPONENT] SET [PCOM_Status] = 0 WHERE [PCOM_PageID] = {page.Data.PAG_ID};";
				await _publishService.CommandAsync(_altered);
                result.status = true;
                result.error = "";						
            }
            catch (Exception ex)
            {
                result.status = false;
                result.error = ex.Message;
            }
            return result;
        }
        #endregion
        #region PAGECOMPONENT
        /// <summary>
        /// Publishes one page component to NextServer as a PcomModel and follows SyncPage's
        /// userCheck rule. This endpoint writes no log entries.
        /// </summary>
        [HttpGet("syncpcom")]
        [Authorize]
        public async Task<SyncResult<object>> SyncPcom(int id = 0, [BindNever] bool userCheck = true, string note = "")
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;

            string token = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");
            // With userCheck false, the token is still read here for the outgoing call, but the
            // email lookup is skipped.
            if (userCheck)
            {
                var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
                var jwtSecurityToken = handler.ReadJwtToken(token);
                var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

                User user = _userService.GetByMail(mail);
                if (!user.USR_UsePublish)
                {
                    result = await SendAdminNotificationForPublish(id, user, PublishType.PageComponent, note);
                    return result;
                }
            }

            var pcom = await _publishService.GetPageComponentByIdAsync(id);

            if (pcom is not null)
            {
                var model = new PcomModel(pcom.Data); 

                string nextServer = _baseConfig.NextServer;
                if (!string.IsNullOrEmpty(nextServer))
                {
                    string url = "";
                    if(nextServer.EndsWith("/")) url = nextServer + "publish/syncpcom";
                    else url = nextServer + "/publish/syncpcom";
                    // The model carries the component's subtree, which the receiving POST rebuilds
                    // after deleting the old one.
                    string serverResp = HttpPostClient(url, model, token);

                    if (!string.IsNullOrEmpty(serverResp))
                    {
                        result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
                    }
                }
            }
            else result.error = Messages.ContentNotFound;

            return result;
        }

        /// <summary>
        /// Replaces a component subtree locally. The page must exist, and then the stored component
        /// and all its descendants are deleted. If the posted status is above 0, the tree is
        /// inserted again together with any component definitions missing here. Otherwise the call
        /// only removes the component.
        /// </summary>
        [Authorize]
        [HttpPost("syncpcom")]
        public async Task<SyncResult<object>> SyncPcom(PcomModel pcom)
        {
            SyncResult<object> result = new SyncResult<object>();
            result.status = false;
            if (!UsesPublish())
            {
                result.error = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
                return result;
            }

            if (pcom is null)
            {
                return result;
            }

            var _page = await _publishService.GetPageByIdAsync(pcom.pageId); //sayfa yayına alınmış mı? sayfa ıd kontrol ediliyor
            if (!_page.Success)
            {
                result.error = Messages.PublishNotConfirmedPage;//yayına alınamayan pcomlar
                return result;
            }

            try
            {
                string lastScript = "";

                var _deletes = new System.Text.StringBuilder();
                var insertNewComp = new StringBuilder();
                var _inserts = new StringBuilder();


				// Records the definition ids already queued, so a definition shared by several
				// nodes of the tree is inserted only once.
				List<int> AddedNewComIds = new List<int>();
				// The deletes run as a separate command before any insert.
				DeletePcom(pcom.id, _deletes);
                string _command = _deletes.ToString();
                if (!string.IsNullOrEmpty(_command))
                {
                    await _publishService.CommandAsync(_command);
                }

                // A status of 0 or less stops after the delete, so publishing a disabled component
                // removes it from this server.
                if (pcom.status > 0)
				{
					PcomAdd(pcom, _inserts, AddedNewComIds, insertNewComp);
					if (insertNewComp.Length > 0)
					{
						// Component definitions are placed before the page components in the same
						// batch, so every component row follows the definition it uses.
						lastScript += $"SET IDENTITY_INSERT [dbo].[COM_COMPONENT] ON; {insertNewComp.ToString()} SET IDENTITY_INSERT [dbo].[COM_COMPONENT] OFF;";
					}
					if (_inserts.Length > 0)
					{
						lastScript += $"SET IDENTITY_INSERT [dbo].[PCOM_PAGE_COMPONENT] ON; {_inserts.ToString()} SET IDENTITY_INSERT [dbo].[PCOM_PAGE_COMPONENT] OFF;";
					}

					if (!string.IsNullOrWhiteSpace(lastScript))
					{
						var cmd = await _publishService.CommandAsync(lastScript);
						result.status = cmd.Success;
						result.error = cmd.Message;

						PcomModel.InsertScriptFromPcomModel(pcom, _baseConfig, _proxyConfig, true);
					}
				}


                // Forwarding runs for deletions too. Unlike menus and pages, each sibling's error
                // is appended to the local error while the local status is kept.
                try
                {
					if (_baseConfig.IsMaster == "true" && pcom.isPublishPackage)
					{
						var servers = _baseConfig.SiblingServers;
						List<string> serverList = servers.Split(',').ToList();
						string username = _baseConfig.UploadPathUsername;
						string password = _baseConfig.UploadPathPassword;
						pcom.isPublishPackage = false;
						foreach (var server in serverList)
						{
							string serverResp = HttpPostClient(server + "/publish/syncpcom", pcom, username, password);

							if (!string.IsNullOrEmpty(serverResp))
							{
								var siblingResult = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
								// Only the sibling's error text is taken. A sibling's status does
								// not change the returned status.
								result.error += siblingResult.error;
							}
						}
					}
				}
				catch (Exception ex)
				{
					result.error = result.error + " siblings hata : " + ex.Message;
				}
				return result;
            }
            catch (Exception ex)
            {
                result.error = ex.Message;
                result.status = false;
                PcomModel.InsertScriptFromPcomModel(pcom, _baseConfig, _proxyConfig, true);
            }
            return result;
        }

		/// <summary>
		/// Walks the posted tree depth-first. It queues a definition insert the first time a
		/// missing componentId is seen, then one page-component insert per node, parent before
		/// children.
		/// </summary>
		[NonAction]
		private void PcomAdd(PcomModel pcom, StringBuilder _inserts,List<int> AddedNewComIds, StringBuilder insertNewComp)
		{
			var componentExists = _componentService.IsExist(pcom.componentId);
			// A failed IsExist means the definition is absent locally. The id list stops a
			// repeated id from being queued twice.
			if(!componentExists.Success && !AddedNewComIds.Contains(pcom.componentId))
			{
				AddedNewComIds.Add(pcom.componentId);
				insertNewComp.Append(ComponentModel.AddComponentQuery(pcom.componentModel));
			}
			// Every node is inserted, including nodes whose own status is 0. Only the root's
			// status is checked by the caller.
			_inserts.Append(PcomModel.InsertScriptFromPcomModel(pcom, _baseConfig, _proxyConfig,false));

			if (pcom.subPcomModels != null && pcom.subPcomModels.Count > 0)
			{

				foreach (var subpcom in pcom.subPcomModels)
				{
					PcomAdd(subpcom, _inserts, AddedNewComIds, insertNewComp);
				}
			}
		}

		/// <summary>
		/// Appends delete statements for a page component and its descendants, children first.
		/// Children are found through PCOM_ParentID, and an unknown id adds nothing.
		/// </summary>
		[NonAction]
		private void DeletePcom(int id, StringBuilder _deletes)
		{
			var pcom = _pageComponentService.GetById(id);
			if (pcom is not null && pcom.Data is not null)
			{
				// Each level issues its own child query through the page component service.
				var childPcoms = _pageComponentService.GetList(t => t.PCOM_ParentID == pcom.Data.PCOM_ID);
				if (childPcoms is not null && childPcoms.Success)
				{
					foreach (var childPcom in childPcoms.Data)
					{
						DeletePcom(childPcom.PCOM_ID, _deletes);
					}
				}
				_deletes.Append(PcomModel.DeleteQueryPCOM_PAGE_COMPONENT(pcom.Data.PCOM_ID));
			}
		}

		#endregion

		#region container

		/// <summary>
		/// Container version of SyncPcom's GET. It posts a PContainerModel to publish/synccontainer
		/// on NextServer and follows the same userCheck rule.
		/// </summary>
		[HttpGet("synccontainer")]
		[Authorize]
		public async Task<SyncResult<object>> SyncContainer(int id = 0, [BindNever] bool userCheck = true, string note = "")
		{
			SyncResult<object> result = new SyncResult<object>();
			result.status = false;

			string token = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");
			if (userCheck)
			{
				var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
				var jwtSecurityToken = handler.ReadJwtToken(token);
				var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

				User user = _userService.GetByMail(mail);
				if (!user.USR_UsePublish)
				{
					string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
					_logService.AddLog(user.USR_ID.ToString(), "CON_CONTAINER", "PUBLISH", id, false, LogType.Page, userIp, new { message = "Yayın izni yok"},null);
					// A refused caller is reported with the PageComponent mail template, since
					// PublishType has no container entry.
					result = await SendAdminNotificationForPublish(id, user, PublishType.PageComponent, note);
					return result;
				}
			}

			// A result without Data gives ContentNotFound, and no request is sent.
			var pcom = _publishService.GetPageContainerByID(id);

			if (pcom.Data is not null)
			{
				var model = new PContainerModel(pcom.Data);

				string nextServer = _baseConfig.NextServer;
				if (!string.IsNullOrEmpty(nextServer))
				{
					string url = "";
					if (nextServer.EndsWith("/")) url = nextServer + "publish/synccontainer";
					else url = nextServer + "/publish/synccontainer";
					string serverResp = HttpPostClient(url, model, token);

					if (!string.IsNullOrEmpty(serverResp))
					{
						result = JsonConvert.DeserializeObject<SyncResult<object>>(serverResp);
					}
				}
			}
			else result.error = Messages.ContentNotFound;

			return result;
		}

		/// <summary>
		/// Replaces a container locally. It requires the container's page, deletes the container
		/// and its child containers, and, when Status is above 0, inserts the posted container
		/// again. Containers are never forwarded to siblings.
		/// </summary>
		[Authorize]
		[HttpPost("synccontainer")]
		public async Task<SyncResult<object>> SyncContainer(PContainerModel containerModel)
		{
			SyncResult<object> result = new SyncResult<object>();
			result.status = false;
			if (!UsesPublish())
			{
				result.error = "Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz";
				return result;
			}

			if (containerModel is null)
			{
				return result;
			}

			// The page is looked up by PageId through the publish service, and a missing page
			// stops the call before any delete.
			var _page = await _publishService.GetPageByIdAsync(containerModel.PageId); //sayfa yayına alınmış mı? sayfa ıd kontrol ediliyor
			if (!_page.Success)
			{
				result.error = Messages.PublishNotConfirmedPage;
				return result;
			}

			try
			{
				string lastScript = "";

				var _deletes = new System.Text.StringBuilder();
				var insertNewContainer = new StringBuilder();


				List<int> AddedNewComIds = new List<int>();
				// The delete runs first, so ContainerAdd's existence check afterwards normally
				// finds nothing and queues the insert.
				DeleteContainer(containerModel.Id, _deletes);
				string _command = _deletes.ToString();
				if (!string.IsNullOrEmpty(_command))
				{
					await _publishService.CommandAsync(_command);
				}

				// A Status of 0 or less stops after the delete, so a disabled container is removed
				// from this server.
				if (containerModel.Status > 0)
				{
					ContainerAdd(containerModel, AddedNewComIds, insertNewContainer);
					if (insertNewContainer.Length > 0)
					{
						lastScript += $"SET IDENTITY_INSERT [dbo].[CON_CONTAINER] ON; {insertNewContainer} SET IDENTITY_INSERT [dbo].[CON_CONTAINER] OFF;";
					}
					

					if (!string.IsNullOrWhiteSpace(lastScript))
					{
						var cmd = await _publishService.CommandAsync(lastScript);
						result.status = cmd.Success;
						result.error = cmd.Message;
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				result.error = ex.Message;
				result.status = false;
			}
			return result;
		}

		/// <summary>
		/// Queues an insert for the posted container only when the container service cannot find
		/// it, and records its id in the list.
		/// </summary>
		[NonAction]
		private void ContainerAdd(PContainerModel container,List<int> AddedNewContIds, StringBuilder insertNewCont)
		{
			var existingContainer = _containerService.GetById(container.Id);
			// A null result and a result without Data both count as missing.
			if (existingContainer == null || existingContainer.Data == null)
			{
				AddedNewContIds.Add(container.Id);
                insertNewCont.Append(PContainerModel.InsertScriptFromContainerModel(container, _baseConfig));
			}
		}

		/// <summary>
		/// Recursive delete through CON_ParentID, with children before their parent. An unknown id
		/// adds nothing.
		/// </summary>
		[NonAction]
		private void DeleteContainer(int id, StringBuilder _deletes)
		{
			var _container = _containerService.GetById(id);
			if (_container is not null && _container.Data is not null)
			{
				var container = _container.Data;
				// GetList here returns the rows directly, not a result wrapper, and every child is
				// deleted through the same recursion.
				var childContainers = _containerService.GetList(t => t.CON_ParentID == container.CON_ID);
				if (childContainers is not null && childContainers != null)
				{
					foreach (var childContainer in childContainers)
					{
						DeleteContainer(childContainer.CON_ID, _deletes);
					}
				}
				_deletes.Append(PContainerModel.DeleteQueryCON_CONTAINER(container.CON_ID));
			}
		}

		#endregion

		#region SyncAllPage
		/// <summary>
		/// Publishes a page and then each of its top-level components in turn. Every outcome goes
		/// into a dictionary keyed by the page id or by the component id and name. status is true
		/// only when every entry succeeded. SyncPageBackup on another server calls this route.
		/// </summary>
		[HttpGet("syncallpage")]
		[Authorize]
		public async Task<SyncResult<object>>  SyncAllPage(int id = 0, [BindNever] bool userCheck = true, string note = "")
		{
			SyncResult<object> result = new SyncResult<object>();
			result.status = false;
			var publishResults = new Dictionary<string, SyncResult<object>>();
			if (userCheck)
			{
				var credentails = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");
				var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
				var jwtSecurityToken = handler.ReadJwtToken(credentails);
				var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

				User user = _userService.GetByMail(mail);
				if (!user.USR_UsePublish)
				{
					result = await SendAdminNotificationForPublish(id, user, PublishType.Page, note);
					return result;
				}
			}

			// userCheck is false because the caller was already checked above. The note is passed
			// on.
			SyncResult<object> sonuc = await SyncPage(id, false, note);
			publishResults.Add($"PageID:{id}", sonuc);
			if (sonuc.status)
			{
				// The returned task is not awaited, so its outcome does not reach publishResults,
				// and the component posts below may start before it completes.
				SyncPageForPassivePcom(id, 0, false);
				//başarılı ise pageparentcomponent olanları ayrı ayrı gönderiyorum
				var pageComs = _pageComponentService.GetPageParentPcoms(id).Data;
				foreach(var item in pageComs)
				{
					SyncResult<object> res = await SyncPcom(item.PCOM_ID, false, note);
					// Each component publish is checked separately by SyncPcom's GET, and a
					// failure does not stop the loop.
					publishResults.Add($"{item.PCOM_ID}: {item.PCOM_Name}", res);
				} 
			}

			// A single failed entry makes the whole result fail. When the page itself fails, no
			// components are sent at all.
			result.status = !publishResults.Any(t => t.Value.status == false);
			// The errors of all entries are joined, the successful ones included, and string.Join
			// writes null as empty. For example, entries with errors null and E give ",E".
			result.error = result.status ? "" : string.Join(",",publishResults?.Select(t => t.Value.error));
			result.data = publishResults;

			return result;
		}
		/// <summary>
		/// Asks NextServer to run its syncallpage for this page and returns the decoded per-item
		/// results. A refused caller triggers the PageBackup notification.
		/// </summary>
		[HttpGet("syncpagebackup")]
		[Authorize]
		public async Task<SyncResult<object>> SyncPageBackup(int id = 0, string note = "")
		{
			SyncResult<object> result = new SyncResult<object>();
			result.status = false;
			var credentails = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");

			var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
			var jwtSecurityToken = handler.ReadJwtToken(credentails);
			var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

			User user = _userService.GetByMail(mail);
			if (!user.USR_UsePublish)
			{
				result = await SendAdminNotificationForPublish(id, user, PublishType.PageBackup, note);
				return result;
			}

			var nextServer = _baseConfig.NextServer;
			if (!string.IsNullOrEmpty(nextServer))
			{
				string url = "";
				// The note is always sent empty, whatever the caller passed.
				if (nextServer.EndsWith("/")) url = $"{nextServer}publish/syncallpage?id={id}&userCheck=false&note=";
				else url = $"{nextServer}/publish/syncallpage?id={id}&userCheck=false&note=";
				string serverResp = HttpGetClient(url, credentails);

				if (!string.IsNullOrEmpty(serverResp))
				{
					try
					{
						SyncResult<Dictionary<string, SyncResult<object>>> data =
							JsonConvert.DeserializeObject<SyncResult<Dictionary<string, SyncResult<object>>>>(serverResp);

						// data holds the whole decoded result, not only its dictionary, so the
						// entries sit under data.data.
						result.data = data;
						result.status = data.status;
						result.error = data.error;
					}
					catch (Exception ex)
					{
						result.status = false;
						result.error = ex.Message;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Runs the page-then-top-level-components publish for every page returned by
		/// GetSubPageList. Component keys have the form P:page:PCOM:id-name, and status and error
		/// are combined as in SyncAllPage.
		/// </summary>
		[Authorize]
		[HttpGet("syncallsubpage")]
		public async Task<SyncResult<object>> SyncAllSubPage(int id = 0, string note = "")
		{
			SyncResult<object> result = new SyncResult<object>();
			result.status = false;
			var credentails = Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", "");
			var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
			var jwtSecurityToken = handler.ReadJwtToken(credentails);
			var mail = jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value;

			User user = _userService.GetByMail(mail);
			if (!user.USR_UsePublish)
			{
				string userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
				_logService.AddLog(user.USR_ID.ToString(), "PAG_PAGE", "PUBLISH", id, false, LogType.Page, userIp, new { message = "Yayın izni yok" }, null);
				result = await SendAdminNotificationForPublish(id, user, PublishType.SubPages, note);
				return result;
			}


			var publishResults = new Dictionary<string, SyncResult<object>>();
			// When the sub-page lookup fails, the dictionary stays empty and the result is status
			// true with an empty error.
			var subpages = _pageService.GetSubPageList(id);
			if (subpages.Success)
			{
				foreach (var _page in subpages.Data)
				{
					//sayfaları gönderiyorum
					SyncResult<object> sonuc = await SyncPage(_page.PAG_ID,false);
					// The sub-page publishes get no note, and a failed page skips its components
					// but not the following pages.
					publishResults.Add($"PageID:{_page.PAG_ID}", sonuc);
					if (sonuc.status)
					{
						//başarılı ise pageparentcomponent olanları ayrı ayrı gönderiyorum
						var pageComs = _pageComponentService.GetPageParentPcoms(_page.PAG_ID);
						if (pageComs.Success)
						{
							foreach (var item in pageComs.Data)
							{
								SyncResult<object> res = await SyncPcom(item.PCOM_ID,false);
								// A failed component list for one page only skips that page's
								// components.
								publishResults.Add($"P:{_page.PAG_ID}:PCOM:{item.PCOM_ID}-{item.PCOM_Name}", res);
							}
						}
					}
				}
			}
			result.data = publishResults;
			result.status = !publishResults.Any(t => t.Value.status == false);
			result.error = result.status ? "" : string.Join(",", publishResults?.Select(t => t.Value.error));

			return result;
		}
		#endregion
		#region Base Private Methods

        /// <summary>
        /// Sends an HTML mail using SMTP values stored as setting rows named smtp_server,
        /// smtp_port, smtp_ssl, smtp_username and smtp_password. The username row also serves as
        /// the sender address. Every exception, including a missing row, reaches the caller.
        /// </summary>
        [NonAction]
        private async Task SendMail(string email, string title, string body)
        {
            var settings = await _settingService.GetList();
            try
            {
                Dashboard.Backend.DAL.Entity.Setting smtpServer = settings.Data.FirstOrDefault(t => t.SET_Name == "smtp_server");
                Dashboard.Backend.DAL.Entity.Setting smtpPort = settings.Data.FirstOrDefault(t => t.SET_Name == "smtp_port");
                Dashboard.Backend.DAL.Entity.Setting smtpSsl = settings.Data.FirstOrDefault(t => t.SET_Name == "smtp_ssl");
                Dashboard.Backend.DAL.Entity.Setting smtpUserName = settings.Data.FirstOrDefault(t => t.SET_Name == "smtp_username");
                Dashboard.Backend.DAL.Entity.Setting smtpPassword = settings.Data.FirstOrDefault(t => t.SET_Name == "smtp_password");

                // email may hold several addresses separated by commas, which MailMessage accepts
                // as its recipient string.
                MailMessage mailMessage = new MailMessage(smtpUserName.SET_Value, email);
                mailMessage.IsBodyHtml = true;
                mailMessage.Body = body;
                mailMessage.Subject = title;
                SmtpClient smtp = new SmtpClient(smtpServer.SET_Value);

                // A port value that cannot be parsed falls back to 587.
                try { smtp.Port = int.Parse(smtpPort.SET_Value); }
                catch { smtp.Port = 587; }

                // SSL is on only for the exact values 1 or true.
                smtp.EnableSsl = (smtpSsl.SET_Value == "1" || smtpSsl.SET_Value == "true");

                System.Net.NetworkCredential basicCredential = new
                System.Net.NetworkCredential(smtpUserName.SET_Value, smtpPassword.SET_Value);

                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = basicCredential;

                smtp.Send(mailMessage);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads a file as UTF-8 text. A missing or empty file gives status false, the path in
        /// error and empty data.
        /// </summary>
        [NonAction]
        private static SyncResult<string> ReadFile(string path = "")
        {
            SyncResult<string> res = new SyncResult<string>();
            string body = "";
            if (System.IO.File.Exists(path))
            {
                var bytes = System.IO.File.ReadAllBytes(path);
                body = System.Text.Encoding.UTF8.GetString(bytes);
            }
            // An existing but empty file is treated the same as a missing one.
            res.status = !string.IsNullOrEmpty(body);
            res.error = res.status ? "" : "İlgili dosya okunamadı:" + path;
            res.data = body;
            return res;
        }
        /// <summary>
        /// Posts request as JSON to serviceUrl with a bearer token. The token comes from a login at
        /// baseUrl/auth/login with the upload credentials, where baseUrl is NextServer or, when
        /// given, prevCMSServer. The token passed in userToken is always replaced by the one from
        /// that login. The reply body is returned as text, and an empty string means nothing was
        /// sent.
        /// </summary>
        [NonAction]
        private string HttpPostClient(string serviceUrl, object request, string userToken, string username = "", string password = "", string prevCMSServer = "")
        {
            string sonuc = string.Empty;
            string baseUrl = _baseConfig.NextServer;
            // Only the login goes to prevCMSServer. The post itself always uses the full
            // serviceUrl given by the caller.
            if (!string.IsNullOrEmpty(prevCMSServer))
            {
                baseUrl = prevCMSServer;
            }

            // Login işlemi
            var loginUser = new
            {
                username = _baseConfig.UploadPathUsername,
                password = _baseConfig.UploadPathPassword,
                dil = ""
            };

            // HTTP Client ile login
            var loginJson = JsonConvert.SerializeObject(loginUser);
            var content = new StringContent(loginJson, System.Text.Encoding.UTF8, "application/json");
            
            // A login reply without Data throws here, and the exception reaches the calling
            // endpoint's catch.
            using (var client = _clientFactory.CreateClient("HttpClientWithSSLUntrusted"))
            {
                var loginResponse = client.PostAsync(baseUrl + "/auth/login", content).Result;
                var loginResult = loginResponse.Content.ReadAsStringAsync().Result;
                var loginObj = JsonConvert.DeserializeObject<LoginResponse>(loginResult);
                userToken = loginObj.Data.Token;
            }

            // A blank login token skips the post and returns an empty string, which callers read
            // as no reply.
            if (!string.IsNullOrWhiteSpace(userToken))
            {
                using (var client = _clientFactory.CreateClient("HttpClientWithSSLUntrusted"))
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userToken);
                    client.BaseAddress = new Uri(serviceUrl);
                    string jsonRequest = JsonConvert.SerializeObject(request);
                    var requestContent = new StringContent(jsonRequest, System.Text.Encoding.UTF8, "application/json");
                    // The body is read whatever the HTTP status code, and callers judge success
                    // from the parsed status field.
                    HttpResponseMessage response = client.PostAsync(serviceUrl, requestContent).Result;
                    sonuc = response.Content.ReadAsStringAsync().Result;
                }
            }
            return sonuc;
        }

        /// <summary>
        /// Sends a GET with Basic authentication when both username and password are given, and
        /// with a Bearer token when userToken is not blank. If both apply, the Bearer header
        /// replaces the Basic one. The body is returned whatever the status code.
        /// </summary>
        [NonAction]
        private string HttpGetClient(string serviceUrl, string userToken, string username = "", string password = "")
        {
            string sonuc = string.Empty;
            string basicAuthHeader = "";

            using (var client = _clientFactory.CreateClient("HttpClientWithSSLUntrusted"))
            {
                if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                {
                    // Example: user a and password b give the Base64 encoding of the ASCII bytes
                    // of a:b.
                    var byteArray = Encoding.ASCII.GetBytes(username + ":" + password);
                    basicAuthHeader = Convert.ToBase64String(byteArray);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", basicAuthHeader);
                }
                // Set after the Basic header, so a token always wins.
                if (!string.IsNullOrWhiteSpace(userToken))
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userToken);
                }

                // REST servis çağrısını tetikleme
                client.BaseAddress = new Uri(serviceUrl);
                // serviceUrl is both the base address and the request address, so any query string
                // the caller built is sent unchanged.
                HttpResponseMessage response = client.GetAsync(serviceUrl).Result;

                sonuc = response.Content.ReadAsStringAsync().Result;
            }
             return sonuc;
        }

        #endregion

        #region Other Methods

        // The receiving sync endpoints run the posted model's SQL: only a user with the publish right may post it.
        [NonAction]
        private bool UsesPublish()
        {
            // The caller is looked up by the email claim of the bearer token. A null user gives
            // false, and a missing claim throws out of the calling endpoint.
            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(Request.Headers[HeaderNames.Authorization].ToString().Replace("Bearer ", ""));
            User user = _userService.GetByMail(jwtSecurityToken.Claims.First(claim => claim.Type == "email").Value);
            return user != null && user.USR_UsePublish;
        }

        /// <summary>
        /// Mails a publish request to every user holding the first claim returned by the operation
        /// claim service, using page_publish/index.html under MailTempPath as the template.
        /// {username} and {note} are always filled in. {title} and {link} are filled in per
        /// PublishType from the item, with links built on BaseUrl. status becomes true only after
        /// SendMail returns.
        /// </summary>
        [NonAction]
        private async Task<SyncResult<object>> SendAdminNotificationForPublish(int id, User user, PublishType pt, string note)
        {
            SyncResult<object> result = new SyncResult<object>() { status = false, error = "Genel hata oluştu" };
            // The admin recipients are whoever holds the first claim in the service's list, so
            // that list's order decides who is notified.
            var adminClaim = _operationClaimService.GetList().Data.FirstOrDefault();    //admin claim
            var adminClaimUserIds = _userOperationClaimRepository.GetList(t => t.UOC_OperationClaimID == adminClaim.OC_ID).Select(s => s.UOC_UserID); //admin claim userIds
            // Only addresses containing @ are kept. They are joined with commas into the single
            // recipient string handed to SendMail.
            var adminEmailsList = _userService.GetList(filter:null).Where(t => t.USR_Email.Contains("@") && adminClaimUserIds.Any(a => a == t.USR_ID)).Select(e => e.USR_Email).ToList();  //admin emails
            string adminEmails = ""; //gönderilecek mail listesindeki birden fazla adminler mailler vigül ile ayrılıyor
            if (!adminEmailsList.Any())
            {
                result.error = "Admin hesaplarına erişilemedi!";
                return result;
            }
            adminEmails = string.Join(",", adminEmailsList);
            //File oku
            string filePath = _baseConfig.MailTempPath;
            // Example: both T\ and T give T\page_publish\index.html.
            if (filePath.EndsWith("\\"))
            {
                filePath = filePath + "page_publish"+@"\index.html";
            }
            else
            {
                filePath = filePath + @"\page_publish\index.html";
            }

            // A missing or empty template ends with status false and the generic error, and no
            // mail is sent.
            SyncResult<string> fileresult =  ReadFile(filePath);
            if (fileresult.status) 
            {
                string baseurl = _baseConfig.BaseUrl;
                // One trailing slash is trimmed, so the links below join with a single slash.
                if(baseurl.EndsWith("/")) baseurl = baseurl.Substring(0,baseurl.Length-1);
                string body = fileresult.data;
                body = body.Replace("{username}", user.USR_Email).Replace("{note}", note);

                // When the item is not found, {title} and {link} stay in the mail unreplaced.
                switch (pt)
                {
                    case PublishType.Page:
                        var page = _pageService.GetById(id, false, false, false).Data;
                        if (page is not null)
                        {
                            body = body.Replace("{title}", page.PAG_Title + " sayfa");
                            // Page links open the parent's page list, with 0 for a top-level page.
                            body = body.Replace("{link}", $"{baseurl}/page_list/{page.PAG_ParentID.GetValueOrDefault()}");
                        }
                        break;
                    case PublishType.PageComponent:
                        var pageComponent = _pageComponentService.GetById(id).Data;
                        if (pageComponent is not null)
                        {
                            body = body.Replace("{title}", pageComponent.Page.PAG_Title + " -> " + pageComponent.PCOM_Name + " sayfa bileşen");
                            body = body.Replace("{link}", $"{baseurl}/page_list_edit/{pageComponent.PCOM_PageID}");
                        }
                        break;
                    case PublishType.Menu:
                        var menu = _menuService.GetById(id).Data;
                        if (menu is not null)
                        {
                            body = body.Replace("{title}", menu.MNU_Title + " menü");
                            // Menu links open the parent menu's list, or list 1 when the menu has
                            // no parent.
                            body = body.Replace("{link}", $"{baseurl}/menu_list/{menu.MNU_ParentID ?? 1}");
                        }
                        break;
                    case PublishType.Setting:
                        var setting =await _settingService.GetById(id);
                        if(setting is not null)
                        {
                            body = body.Replace("{title}", setting.Data.SET_Name + " ayar");
                            body = body.Replace("{link}", baseurl + $"/setting_list");
                        }
                        break;
                    case PublishType.File:
                        var file = _fileService.GetById(id).Data;
                        if (file is not null)
                        {
                            body = body.Replace("{title}", file.FL_Name + " dosya");
                            body = body.Replace("{link}", baseurl + $"/file_list");
                        }
                        break;
                    case PublishType.SubPages:
                        var parentPage = _pageService.GetById(id, false, false, false).Data;
                        if (parentPage is not null)
                        {
                            // Sub-page and backup mails also drop a fixed word from the template
                            // before filling in the title.
                            body = body.Replace("içeriği", "");
                            body = body.Replace("{title}", parentPage.PAG_Title + " sayfasının tüm alt sayfaları");
                            body = body.Replace("{link}", $"{baseurl}/page_list/{parentPage.PAG_ParentID.GetValueOrDefault()}");
                        }
                        break;
                    case PublishType.PageBackup:
                        var pageBackUp = _pageService.GetById(id, false, false, false).Data;
                        if (pageBackUp is not null)
                        {
                            body = body.Replace("içeriği", "");
                            body = body.Replace("{title}", pageBackUp.PAG_Title + " içerği yayından geri alınması için");
                            body = body.Replace("{link}", $"{baseurl}/page_list/{pageBackUp.PAG_ParentID.GetValueOrDefault()}");
                        }
                        break;
                }
                try
                {
                    await SendMail(adminEmails, "Onay bekleyen içerik", body);
                    result.status = true;
                    result.error = "İçerik Adminlere bildirildi!";
                }
                catch (Exception ex)
                {
                    // A send failure puts the recipient list and the exception message into error,
                    // and status stays false.
                    result.error = "Admin bildirimi yapılamadı! " + adminEmails + " -> " + ex.Message;
                }
            }
            return result;
        }
        #endregion

        #region private class

        /// <summary>
        /// Result shape of every sync call and of replies parsed from other servers. Some receivers
        /// set error even on success, from the command's message.
        /// </summary>
        public class SyncResult<T> where T : class
        {
            public bool status { get; set; }
            public string error { get; set; }
            public T data { get; set; }
        }
        public class ResponseData
        {
            public string Token { get; set; }
        }
        /// <summary>
        /// Covers only the part of a login reply the HTTP helpers read: Data.Token.
        /// </summary>
        public class LoginResponse
        {
            public bool Status { get; set; }
            public ResponseData Data { get; set; }
        }

        /// <summary>
        /// Chooses the title and link of the admin mail. Containers are reported as PageComponent.
        /// </summary>
        private enum PublishType { Page, Menu, File, PageComponent, Setting, SubPages, PageBackup }
        #endregion

    } 

	#endregion
}
