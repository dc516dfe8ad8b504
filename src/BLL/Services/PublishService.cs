/*
 * Turns CMS items into publish packages and reads what the production server serves.
 * AddPackageAsync loads a page, menu, file, setting, page component or container, serializes its
 * publish model into PACK_Object and stores the package with status 0; the status list and the
 * approved-package queries read those rows back, and Command runs a raw SQL script against the
 * store. ProdService calls the next server over HTTP, signing in first when no token is given, and
 * hands back the data field of the reply as a string.
 */
using System.Net.Http.Headers;
using System.Text;
using Dashboard.Backend.BLL.DTO.Config;
using Dashboard.Backend.BLL.DTO.Request.Publish;
using Dashboard.Backend.BLL.DTO.Request.Publish.PContainer;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.Entity;
using Entities.Dtos.PFile;
using Entities.Dtos.PMenu;
using Entities.Dtos.PPage;
using Entities.Dtos.PPcom;
using Entities.Dtos.PSetting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dashboard.Backend.BLL.Services
{
    public class PublishService : ServiceBase, IPublishService
    {
        private readonly IFileService _fileService;

        public PublishService(IDbContextFactory<CmsDbContext> factory, IFileService fileService) : base(factory)
        {
            _fileService = fileService;
        }

        /// <summary>
        /// Newest first, by descending PACK_ID.
        /// </summary>
        public Task<ServiceResult<List<Package>>> GetPackageListByStatusAsync(int status) =>
            Task.FromResult(Ok(Query<Package>(q => q.Where(p => p.PACK_Status == status).OrderByDescending(p => p.PACK_ID))));

        /// <summary>Packs the current state of the item (PACK_Type 1 page … 6 container) as its publish model, pending approval.</summary>
        public Task<ServiceResult<Package>> AddPackageAsync(AddInput input, int userId)
        {
            // The package starts at status 0 with the creation time from the local clock; the id
            // column for the chosen type is set in the switch below.
            var package = new Package { PACK_UserID = userId, PACK_Status = 0, PACK_Type = input.type, PACK_Note = input.note, PACK_CreateDate = DateTime.Now };
            object model = null;
            // Each case loads the item and builds its model; a type outside 1 to 6, or an item
            // that is not found, leaves model null.
            switch (input.type)
            {
                case 1:
                    package.PACK_PageID = input.id;
                    var page = GetPageByID(input.id).Data;
                    if (page != null) model = new PageModel(page);
                    break;
                case 2:
                    package.PACK_MenuID = input.id;
                    // All menus are loaded because MenuModel is built from the whole list along
                    // with the chosen menu.
                    var menus = Query<Menu>();
                    var menu = menus.FirstOrDefault(m => m.MNU_ID == input.id);
                    if (menu != null) model = new MenuModel(menu, menus);
                    break;
                case 3:
                    package.PACK_FileID = input.id;
                    var file = _fileService.GetById(input.id).Data;
                    if (file != null) model = new FileModel(file);
                    break;
                case 4:
                    package.PACK_SettingID = input.id;
                    var setting = Query<Setting>(q => q.Where(s => s.SET_ID == input.id)).FirstOrDefault();
                    if (setting != null) model = new SettingModel(setting);
                    break;
                case 5:
                    package.PACK_PcomID = input.id;
                    // The ?. is needed because GetPageComponentByIdAsync answers a null result,
                    // not a failed one, when the row is missing.
                    var pcom = GetPageComponentByIdAsync(input.id).Result?.Data;
                    if (pcom != null) model = new PcomModel(pcom);
                    break;
                case 6:
                    package.PACK_ContainerID = input.id;
                    var container = GetPageContainerByID(input.id).Data;
                    if (container != null) model = new PContainerModel(container);
                    break;
            }
            // Nothing is saved in that case; the caller gets Found with null.
            if (model == null) return Task.FromResult(Found<Package>(null));
            package.PACK_Object = JsonConvert.SerializeObject(model);
            // The package is inserted as a new row holding the model as JSON text.
            return AddPackageObjAsync(package);
        }

        public Task<ServiceResult<Package>> GetPackageByIdAsync(int id) => Task.FromResult(Found(Query<Package>(q => q.Where(p => p.PACK_ID == id)).FirstOrDefault()));

        public Task<ServiceResult<Package>> UpdatePackageAsync(Package package) => Task.FromResult(Save(package, EntityState.Modified));

        public Task<ServiceResult<Package>> AddPackageObjAsync(Package package) => Task.FromResult(Save(package, EntityState.Added));

        /// <summary>The approved package before the last approved one, which is the one being withdrawn (Publish/approve type -1).</summary>
        Task<ServiceResult<Package>> LastApproved(Func<IQueryable<Package>, IQueryable<Package>> filter) =>
            Task.FromResult(Found(Query<Package>(q => filter(q.Where(p => p.PACK_Status == 1)).OrderByDescending(p => p.PACK_ApproveDate).ThenByDescending(p => p.PACK_ID)).Skip(1).FirstOrDefault()));

        /// <summary>
        /// For a page whose approved packages have approve dates d1 &lt; d2 &lt; d3, the result is
        /// the d2 package; with only one approved package it is Found with null. Equal dates fall
        /// back on the higher PACK_ID first.
        /// </summary>
        public Task<ServiceResult<Package>> GetLastApprovedPackageByPageIdAsync(int id) => LastApproved(q => q.Where(p => p.PACK_Type == 1 && p.PACK_PageID == id));

        public Task<ServiceResult<Package>> GetLastApprovedPackageByMenuIdAsync(int id) => LastApproved(q => q.Where(p => p.PACK_Type == 2 && p.PACK_MenuID == id));

        public Task<ServiceResult<Package>> GetLastApprovedPackageByFileIdAsync(int id) => LastApproved(q => q.Where(p => p.PACK_Type == 3 && p.PACK_FileID == id));

        public Task<ServiceResult<Package>> GetLastApprovedPackageBySettingIdAsync(int id) => LastApproved(q => q.Where(p => p.PACK_Type == 4 && p.PACK_SettingID == id));

        public Task<ServiceResult<Package>> GetLastApprovedPackageByPcomIdAsync(int id) => LastApproved(q => q.Where(p => p.PACK_Type == 5 && p.PACK_PcomID == id));

        /// <summary>
        /// Wraps the synchronous Command in a completed task.
        /// </summary>
        public Task<ServiceResult<bool>> CommandAsync(string sql) => Task.FromResult(Command(sql));

        /// <summary>
        /// Runs the given T-SQL script unchanged, as one batch on one connection (SET IDENTITY_INSERT
        /// holds only within its session). A store that cannot run T-SQL (SQLite) answers its error.
        /// </summary>
        public ServiceResult<bool> Command(string sql)
        {
            try
            {
                using var db = Factory.CreateDbContext();
                var connection = db.Database.GetDbConnection();
                // Opened by hand because the command is built on the raw connection, not through
                // the context's own query methods.
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = sql;
                // The affected row count is ignored; success only means the script ran without
                // throwing.
                command.ExecuteNonQuery();
                return new ServiceResult<bool> { Success = true, Data = true };
            }
            catch (Exception ex)
            {
                // Any failure, opening the connection included, comes back with only Message set.
                return new ServiceResult<bool> { Message = ex.Message };
            }
        }

        public ServiceResult<List<Menu>> GetMenuList()
        {
            using var db = Factory.CreateDbContext();
            // Read untracked: the rows are only returned, never saved from this context.
            return Ok(db.Menus.AsNoTracking().ToList());
        }

        /// <summary>
        /// Includes the page type, as PageModel is built from this result.
        /// </summary>
        public ServiceResult<Page> GetPageByID(int id) => Found(Query<Page>(q => q.Where(p => p.PAG_ID == id).Include(p => p.PageType)).FirstOrDefault());

        public Task<ServiceResult<Page>> GetPageByIdAsync(int id) => Task.FromResult(GetPageByID(id));

        public ServiceResult<PageType> GetPageType(int typeId) => Found(Query<PageType>(q => q.Where(t => t.PGT_ID == typeId)).FirstOrDefault());

        /// <summary>
        /// The row with its component and its whole sub-tree (loading the page's rows in one context
        /// links subPcoms); null when there is no such row, which is what Publish/syncpcom checks.
        /// </summary>
        public Task<ServiceResult<PageComponent>> GetPageComponentByIdAsync(int id)
        {
            using var db = Factory.CreateDbContext();
            // The page id is read as int? so that a missing row gives null instead of throwing.
            var pageId = db.PageComponents.Where(p => p.PCOM_ID == id).Select(p => (int?)p.PCOM_PageID).FirstOrDefault();
            // All rows of that page load into one tracked context, which links each row's subPcoms
            // to its children among them; the page's other rows are loaded only to complete the
            // tree.
            var pcoms = db.PageComponents.Where(p => p.PCOM_PageID == pageId).Include(p => p.PComponent).ThenInclude(c => c.ComponentType).ToList();
            return Task.FromResult(pcoms.FirstOrDefault(p => p.PCOM_ID == id) is { } pcom ? Ok(pcom) : null);
        }

        public ServiceResult<Container> GetPageContainerByID(int id) => Found(Query<Container>(q => q.Where(c => c.CON_ID == id)).FirstOrDefault());
    }

    /// <summary>
    /// Reads from the production server, the next server of this one: a relative path gets the
    /// NextServer base, and without a token it signs in with the publish account. Answers the
    /// payload ("data") of the server's GenericResponse reply, or "" when the call fails.
    /// </summary>
    public class ProdService : IProdService
    {
        private readonly IHttpClientFactory _clientFactory;
        /// <summary>
        /// NextServer is the base for relative paths and for the login call; UploadPathUsername and
        /// UploadPathPassword are the fallback sign-in.
        /// </summary>
        private readonly BaseConfig _config;

        public ProdService(IHttpClientFactory clientFactory, IOptions<BaseConfig> config)
        {
            _clientFactory = clientFactory;
            _config = config.Value;
        }

        public string HttpGetClient(string serviceUrl, string userToken, string username, string password)
        {
            // Trailing slashes are removed so a serviceUrl starting with "/" joins cleanly: base
            // "X/" and "/page/list" give "X/page/list".
            var baseUrl = _config.NextServer?.TrimEnd('/');
            // Anything starting with "http", https included, is used as a full address and skips
            // the base.
            var url = serviceUrl.StartsWith("http") ? serviceUrl : baseUrl + serviceUrl;
            using var client = _clientFactory.CreateClient("HttpClientWithSSLUntrusted");
            if (string.IsNullOrEmpty(userToken))
            {
                // Each empty argument falls back on its own, so a given username can pair with the
                // configured password.
                var login = new { username = string.IsNullOrEmpty(username) ? _config.UploadPathUsername : username, password = string.IsNullOrEmpty(password) ? _config.UploadPathPassword : password, dil = "" };
                var loginReply = client.PostAsync(baseUrl + "/auth/login", new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json")).Result;
                // A reply that is not a GenericResponse carrying data leaves the token null, and
                // the GET below still goes out with it.
                userToken = JsonConvert.DeserializeObject<GenericResponse<AccessToken>>(loginReply.Content.ReadAsStringAsync().Result)?.data?.Token;
            }
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userToken);
            var reply = client.GetAsync(url).Result;
            // A non-success status, or a reply without a data field, gives an empty string; a
            // success body must be a JSON object, since JObject.Parse throws on anything else.
            return reply.IsSuccessStatusCode ? JObject.Parse(reply.Content.ReadAsStringAsync().Result)["data"]?.ToString() ?? "" : "";
        }
    }
}
