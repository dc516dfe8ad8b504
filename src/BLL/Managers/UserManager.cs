/*
 * Manages dashboard users and roles and keeps each user's UserOperationClaim rows in line with
 * their role. Reads use Query; writes use their own short-lived context. Add and edit hash any new
 * password and then call SetClaims. The claim ids come either from the role's comma-separated
 * ROL_Claims, read through RoleClaims and ParseClaims, or from the request's own list. RoleManager
 * stores a role's claims as that comma list, and on edit it rewrites the claim rows of every user
 * who has the role. Each change writes a Dashboard log entry with the acting user's id and IP.
 */
using AutoMapper;
using Dashboard.Backend.BLL.DTO.Dashboard.Auth;
using Dashboard.Backend.BLL.DTO.Request.Auth;
using Dashboard.Backend.BLL.DTO.Request.PermissionRole;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.DTO.Response.Auth;
using Dashboard.Backend.BLL.Helpers;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.BLL.Services;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Entity.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using static Dashboard.Backend.DAL.Enums.Enums;

namespace Dashboard.Backend.BLL.Managers
{
    /// <summary>
    /// Users get their operation claims (UserOperationClaim rows) from their role, or as a list of
    /// claim ids when they have no role.
    /// </summary>
    public class UserManager : ServiceBase, IUserManager
    {
        private readonly IMapper _mapper;
        private readonly ILogService _logService;

        public UserManager(IDbContextFactory<CmsDbContext> factory, IMapper mapper, ILogService logService) : base(factory)
        {
            _mapper = mapper;
            _logService = logService;
        }

        /// <summary>
        /// currentUserId is not read. Returns all users ordered by id, without password data.
        /// </summary>
        public GenericResponse<List<UserDto>> GetList(int currentUserId) =>
            new() { success = true, data = Query<User>(q => q.OrderBy(u => u.USR_ID)).Select(AuthManager.ToDto).ToList() };

        /// <summary>
        /// Returns every operation claim, ordered by id.
        /// </summary>
        public GenericResponse<List<ClaimDto>> GetClaimList(int currentUserId) =>
            new() { success = true, data = _mapper.Map<List<ClaimDto>>(Query<OperationClaim>(q => q.OrderBy(c => c.OC_ID))) };

        public Task<GenericResponse<UserDetailDto>> GetUserByIdAsync(int id, int currentUserId)
        {
            var user = Query<User>(q => q.Where(u => u.USR_ID == id)).FirstOrDefault();
            if (user == null) return Task.FromResult(new GenericResponse<UserDetailDto> { message = "Kullanıcı bulunamadı" });
            // Claims here are the raw claim ids from the UserOperationClaim rows, not ClaimDto
            // objects as in MeAsync.
            return Task.FromResult(new GenericResponse<UserDetailDto>
            {
                success = true,
                data = new UserDetailDto
                {
                    Id = user.USR_ID, Name = user.USR_Name, Email = user.USR_Email, UsePublish = user.USR_UsePublish, Pages = user.USR_Pages,
                    Type = user.USR_Type, RoleId = user.USR_RoleID,
                    Claims = Query<UserOperationClaim>(q => q.Where(x => x.UOC_UserID == id)).Select(x => x.UOC_OperationClaimID).ToList()
                }
            });
        }

        public Task<GenericResponse<object>> DeleteUserAsync(int userId, int currentUserId, HttpRequest request)
        {
            using var db = Factory.CreateDbContext();
            var user = db.Users.FirstOrDefault(u => u.USR_ID == userId);
            if (user == null) return Task.FromResult(new GenericResponse<object> { message = "Kullanıcı bulunamadı" });
            // ExecuteDelete removes the claim links immediately, outside SaveChanges, so they are
            // gone even if removing the user then fails.
            db.UserOperationClaims.Where(x => x.UOC_UserID == userId).ExecuteDelete();
            db.Users.Remove(user);
            db.SaveChanges();
            // user keeps its in-memory values after removal, so it still supplies the old value
            // for the log.
            _logService.AddLog(currentUserId.ToString(), "USR_USER", "DELETE", userId, true, LogType.Dashboard, GenericHelper.GetIPAddress(request), AuthManager.ToDto(user), null);
            return Task.FromResult(new GenericResponse<object> { success = true, data = userId });
        }

        public Task<GenericResponse<object>> EditUserAsync(UserDetailDto dto, int currentUserId, HttpRequest request)
        {
            using var db = Factory.CreateDbContext();
            var user = db.Users.FirstOrDefault(u => u.USR_ID == dto.Id);
            if (user == null) return Task.FromResult(new GenericResponse<object> { message = "Kullanıcı bulunamadı" });
            // The e-mail must not belong to another user; keeping your own e-mail is allowed.
            if (db.Users.Any(u => u.USR_Email == dto.Email && u.USR_ID != dto.Id)) return Task.FromResult(new GenericResponse<object> { message = "Bu e-posta adresi kullanılıyor" });
            // A snapshot taken before any field changes.
            var oldValue = AuthManager.ToDto(user);
            user.USR_Name = dto.Name;
            user.USR_Email = dto.Email;
            user.USR_UsePublish = dto.UsePublish;
            user.USR_Pages = dto.Pages;
            user.USR_Type = dto.Type;
            user.USR_RoleID = dto.RoleId;
            // An empty password leaves the stored hash and salt unchanged.
            if (!string.IsNullOrEmpty(dto.Password))
            {
                HashingHelper.CreatePasswordHash(dto.Password, out var hash, out var salt);
                user.USR_PasswordHash = hash;
                user.USR_PasswordSalt = salt;
            }
            db.SaveChanges();
            // A role takes priority: its claims replace the user's. Without a role, the request's
            // list is used, and a null list keeps the current claims. A role that no longer exists
            // parses to an empty list and clears the user's claims.
            SetClaims(db, user.USR_ID, dto.RoleId != null ? RoleClaims(db, dto.RoleId.Value) : dto.Claims);
            _logService.AddLog(currentUserId.ToString(), "USR_USER", "EDIT", user.USR_ID, true, LogType.Dashboard, GenericHelper.GetIPAddress(request), oldValue, AuthManager.ToDto(user));
            return Task.FromResult(new GenericResponse<object> { success = true, data = user.USR_ID });
        }

        public Task<GenericResponse<object>> AddUserAsync(UserAddRequest request, int currentUserId, HttpRequest httpRequest)
        {
            // A blank or whitespace e-mail and an empty password are both rejected before the
            // database is opened.
            if (string.IsNullOrWhiteSpace(request.Email) || string.IsNullOrEmpty(request.Password))
                return Task.FromResult(new GenericResponse<object> { message = "E-posta ve şifre zorunludur" });
            using var db = Factory.CreateDbContext();
            if (db.Users.Any(u => u.USR_Email == request.Email)) return Task.FromResult(new GenericResponse<object> { message = "Bu e-posta adresi kullanılıyor" });
            HashingHelper.CreatePasswordHash(request.Password, out var hash, out var salt);
            var user = new User
            {
                USR_Name = request.Name, USR_Email = request.Email, USR_PasswordHash = hash, USR_PasswordSalt = salt, USR_UsePublish = request.UsePublish,
                USR_Pages = request.Pages, USR_Type = request.Type, USR_RoleID = request.RoleId
            };
            db.Users.Add(user);
            // Saved first so USR_ID is set before the claim rows are written.
            db.SaveChanges();
            // A new user gets claims only through a role; no claim list is read here.
            if (request.RoleId != null) SetClaims(db, user.USR_ID, RoleClaims(db, request.RoleId.Value));
            _logService.AddLog(currentUserId.ToString(), "USR_USER", "ADD", user.USR_ID, true, LogType.Dashboard, GenericHelper.GetIPAddress(httpRequest), null, AuthManager.ToDto(user));
            return Task.FromResult(new GenericResponse<object> { success = true, data = user.USR_ID });
        }

        /// <summary>
        /// An unknown role gives null claim text, which ParseClaims turns into an empty list.
        /// </summary>
        internal static List<int> RoleClaims(CmsDbContext db, int roleId) => ParseClaims(db.Roles.AsNoTracking().FirstOrDefault(r => r.ROL_ID == roleId)?.ROL_Claims);

        /// <summary>
        /// Splits on commas and drops empty pieces, non-numbers and ids of 0 or less: "3,,x,-1,7"
        /// gives [3, 7].
        /// </summary>
        internal static List<int> ParseClaims(string claims) =>
            (claims ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(c => int.TryParse(c, out var id) ? id : 0).Where(id => id > 0).ToList();

        /// <summary>Replaces the user's operation claims; null leaves them as they are.</summary>
        internal static void SetClaims(CmsDbContext db, int userId, List<int> claimIds)
        {
            if (claimIds == null) return;
            // ExecuteDelete removes the old links immediately; the SaveChanges below writes the
            // new ones.
            db.UserOperationClaims.Where(x => x.UOC_UserID == userId).ExecuteDelete();
            // Drops duplicates and skips ids with no OperationClaim row, using one existence query
            // per id.
            db.UserOperationClaims.AddRange(claimIds.Distinct().Where(id => db.OperationClaims.Any(c => c.OC_ID == id))
                .Select(id => new UserOperationClaim { UOC_UserID = userId, UOC_OperationClaimID = id }));
            db.SaveChanges();
        }
    }

    /// <summary>A role is a named set of operation claims; its users' claims follow it.</summary>
    public class RoleManager : ServiceBase, IRoleManager
    {
        private readonly IMapper _mapper;
        private readonly ILogService _logService;

        public RoleManager(IDbContextFactory<CmsDbContext> factory, IMapper mapper, ILogService logService) : base(factory)
        {
            _mapper = mapper;
            _logService = logService;
        }

        /// <summary>
        /// Returns the claims parsed, so malformed entries in ROL_Claims are left out.
        /// </summary>
        static object ToDto(Role role) => new { id = role.ROL_ID, name = role.ROL_Name, claims = UserManager.ParseClaims(role.ROL_Claims) };

        public Task<GenericResponse<object>> GetRolesAsync() =>
            Task.FromResult(new GenericResponse<object> { success = true, data = Query<Role>(q => q.OrderBy(r => r.ROL_ID)).Select(ToDto).ToList() });

        public Task<GenericResponse<object>> GetPermissionListAsync() =>
            Task.FromResult(new GenericResponse<object> { success = true, data = _mapper.Map<List<ClaimDto>>(Query<OperationClaim>(q => q.OrderBy(c => c.OC_ID))) });

        public Task<GenericResponse<object>> GetRoleByIdAsync(int roleId)
        {
            var role = Query<Role>(q => q.Where(r => r.ROL_ID == roleId)).FirstOrDefault();
            return Task.FromResult(role == null ? new GenericResponse<object> { message = "Rol bulunamadı" } : new GenericResponse<object> { success = true, data = ToDto(role) });
        }

        public Task<GenericResponse<object>> AddRoleAsync(AddRoleRequest request, int userId, HttpRequest httpRequest)
        {
            // Stores the claims as a comma-joined list, so [2, 5] becomes "2,5" and a null list
            // becomes an empty string. No user rows are touched, since no user has the new role
            // yet.
            var role = new Role { ROL_Name = request.Name, ROL_Claims = string.Join(",", request.Claims ?? new List<int>()) };
            var result = Save(role, EntityState.Added);
            // The log records the save's real success flag.
            _logService.AddLog(userId.ToString(), "ROL_ROLE", "ADD", role.ROL_ID, result.Success, LogType.Dashboard, GenericHelper.GetIPAddress(httpRequest), null, ToDto(role));
            return Task.FromResult(new GenericResponse<object> { success = result.Success, message = result.Success ? null : result.Message, data = ToDto(role) });
        }

        public Task<GenericResponse<object>> EditRoleAsync(EditRoleRequest request, int userId, HttpRequest httpRequest)
        {
            using var db = Factory.CreateDbContext();
            var role = db.Roles.FirstOrDefault(r => r.ROL_ID == request.Id);
            if (role == null) return Task.FromResult(new GenericResponse<object> { message = "Rol bulunamadı" });
            var oldValue = ToDto(role);
            role.ROL_Name = request.Name;
            role.ROL_Claims = string.Join(",", request.Claims ?? new List<int>());
            db.SaveChanges();
            // After the role is saved, every user who holds it gets the new claim list. ToList
            // finishes the query first, so SetClaims can run its own commands on the same context.
            foreach (var user in db.Users.Where(u => u.USR_RoleID == role.ROL_ID).Select(u => u.USR_ID).ToList())
                UserManager.SetClaims(db, user, request.Claims ?? new List<int>());
            _logService.AddLog(userId.ToString(), "ROL_ROLE", "EDIT", role.ROL_ID, true, LogType.Dashboard, GenericHelper.GetIPAddress(httpRequest), oldValue, ToDto(role));
            return Task.FromResult(new GenericResponse<object> { success = true, data = ToDto(role) });
        }

        public Task<GenericResponse<object>> DeleteRoleByIdAsync(int roleId, int userId, HttpRequest httpRequest)
        {
            using var db = Factory.CreateDbContext();
            var role = db.Roles.FirstOrDefault(r => r.ROL_ID == roleId);
            if (role == null) return Task.FromResult(new GenericResponse<object> { message = "Rol bulunamadı" });
            // A role still assigned to any user is kept.
            if (db.Users.Any(u => u.USR_RoleID == roleId)) return Task.FromResult(new GenericResponse<object> { message = "Bu role sahip kullanıcılar olduğu için silinemez" });
            db.Roles.Remove(role);
            db.SaveChanges();
            // role keeps its in-memory values after removal, so it still supplies the old value
            // for the log.
            _logService.AddLog(userId.ToString(), "ROL_ROLE", "DELETE", roleId, true, LogType.Dashboard, GenericHelper.GetIPAddress(httpRequest), ToDto(role), null);
            return Task.FromResult(new GenericResponse<object> { success = true, data = roleId });
        }
    }
}
