/*
 * Registers the content-management back end with dependency injection and seeds its first account.
 * AddContentManagement wires the database context factory, scoped services, repositories and
 * managers, mapping, caching, HTTP clients, bearer authentication and one authorization policy per
 * operation claim. Each policy calls HasClaim on every check, and HasClaim looks the user's claim
 * up through the repository. InitializeContentManagement runs after the provider is built and uses
 * the same factory to create the SQLite schema and the admin account.
 */
using Dashboard.Backend.BLL.DTO.Config;
using Dashboard.Backend.BLL.Helpers;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Repositories;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.BLL.Managers;
using Dashboard.Backend.BLL.Security.Jwt;
using Dashboard.Backend.BLL.Services;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Repositories;
using Dashboard.Backend.Infrastructure.Configs;
using Dashboard.Backend.Infrastructure.Security.Jwt;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.IdentityModel.Tokens;

namespace Dashboard.Backend.BLL
{
    public static class ContentManagementExtensions
    {
        /// <summary>The first user, created with every operation claim when the store has no user.</summary>
        public const string AdminEmail = "admin@cms.local";
        public const string AdminPassword = "Admin123!";

        /// <summary>
        /// The content-management half: its store (SQLite when DatabaseProvider is "Sqlite", else SQL
        /// Server; ConnectionStrings:CmsConnection), services, managers, repositories, the mapping
        /// profile, bearer authentication from TokenOptions as the default scheme, and one
        /// "Permissions:n" policy per operation claim.
        /// </summary>
        public static IServiceCollection AddContentManagement(this IServiceCollection services, IConfiguration configuration)
        {
            // Read once here; both providers take this same string, so it must use the syntax of
            // whichever provider DatabaseProvider selects.
            var connection = configuration.GetConnectionString("CmsConnection");
            // A factory is registered so code outside a request scope, such as
            // InitializeContentManagement, can create and dispose its own CmsDbContext.
            services.AddDbContextFactory<CmsDbContext>(options =>
            {
                // The match is exact and case-sensitive: 'sqlite', any other value or a missing
                // key selects SQL Server. SchemaConfiguredWarning is ignored because SQLite has no
                // database schemas, and EF would otherwise warn about each schema the model
                // configures.
                if (configuration["DatabaseProvider"] == "Sqlite") options.UseSqlite(connection).ConfigureWarnings(w => w.Ignore(SqliteEventId.SchemaConfiguredWarning));
                else options.UseSqlServer(connection);
            });

            // The project compiles with nullable annotations; request models (e.g. the publish login's
            // empty "dil") must not become implicitly required.
            services.Configure<MvcOptions>(options => options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true);

            services.AddScoped<ILogService, LogService>();
            services.AddScoped<IProdService, ProdService>();
            services.AddScoped<IFormService, FormService>();
            services.AddScoped<IFormDataService, FormDataService>();
            services.AddScoped<IMenuService, MenuService>();
            services.AddScoped<ISettingService, SettingService>();
            services.AddScoped<IPageTypeService, PageTypeService>();
            services.AddScoped<IPageService, PageService>();
            services.AddScoped<IPageComponentService, PageComponentService>();
            services.AddScoped<IComponentService, ComponentService>();
            services.AddScoped<IComponentTypeService, ComponentTypeService>();
            services.AddScoped<IContainerService, ContainerService>();
            services.AddScoped<IUserService, UserService>();
            services.AddScoped<IFileService, FileService>();
            services.AddScoped<IFileTypeService, FileTypeService>();
            services.AddScoped<IOperationClaimService, OperationClaimService>();
            services.AddScoped<IPublishService, PublishService>();

            services.AddScoped<IComponentRepository, ComponentRepository>();
            services.AddScoped<IComponentTypeRepository, ComponentTypeRepository>();
            services.AddScoped<IUserOperationClaimRepository, UserOperationClaimRepository>();

            services.AddScoped<ICaptchaManager, CaptchaManager>();
            services.AddScoped<IAuthManager, AuthManager>();
            services.AddScoped<ILogManager, LogManager>();
            services.AddScoped<IComponentManager, ComponentManager>();
            services.AddScoped<IComponentTypeManager, ComponentTypeManager>();
            services.AddScoped<IContainerManager, ContainerManager>();
            // One concrete FileManager per scope backs both interfaces, so IFileManager and
            // IFileTypeManager resolved in the same request are the same object.
            services.AddScoped<FileManager>();
            services.AddScoped<IFileManager>(sp => sp.GetRequiredService<FileManager>());
            services.AddScoped<IFileTypeManager>(sp => sp.GetRequiredService<FileManager>());
            services.AddScoped<IRoleManager, RoleManager>();
            services.AddScoped<IUserManager, UserManager>();
            services.AddScoped<ITokenHelper, JwtTokenHelper>();

            services.AddAutoMapper(cfg => cfg.AddProfile<MappingProfileConfiguration>());
            services.AddMemoryCache();
            services.AddHttpContextAccessor();
            services.AddHttpClient();
            services.AddHttpClient("HttpClientWithSSLUntrusted").ConfigurePrimaryHttpMessageHandler(() =>
                new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator });
            // Bound as options; a missing BaseConfig section gives an instance with every property
            // null rather than an error.
            services.Configure<BaseConfig>(configuration.GetSection("BaseConfig"));

            // Read eagerly, unlike BaseConfig; without a TokenOptions section token is null, and
            // the bearer setup below throws when its options are first built.
            var token = configuration.GetSection("TokenOptions").Get<TokenOptions>();
            services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
            {
                // Keeps short JWT claim names such as 'id' as issued, which HasClaim reads by that
                // exact name.
                options.MapInboundClaims = false;
                // ClockSkew zero rejects a token from the second it expires, with no grace period.
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = true, ValidIssuer = token.Issuer, ValidateAudience = true, ValidAudience = token.Audience,
                    ValidateLifetime = true, ValidateIssuerSigningKey = true, IssuerSigningKey = token.SigningKey, ClockSkew = TimeSpan.Zero
                };
            });
            services.AddAuthorization(options =>
            {
                // Each key becomes a policy, e.g. key 3 gives 'Permissions:3'; every lambda
                // captures its own claimId, since a foreach variable is fresh per iteration.
                foreach (var claimId in CmsDbContext.Claims.Keys)
                    options.AddPolicy($"Permissions:{claimId}", policy => policy.RequireAuthenticatedUser().RequireAssertion(context => HasClaim(context, claimId)));
            });
            return services;
        }

        /// <summary>The policy holds when the signed-in user ("id" claim) has a UserOperationClaim row for the claim.</summary>
        static bool HasClaim(AuthorizationHandlerContext context, int claimId)
        {
            // If the resource is not an HttpContext, services stays null and the check fails
            // instead of throwing.
            var services = (context.Resource as HttpContext)?.RequestServices;
            var id = context.User.FindFirst("id")?.Value;
            // The && chain short-circuits, so the repository is queried only when there are
            // services and a numeric id; it is resolved from the request's own scope on each
            // check.
            return services != null && int.TryParse(id, out var userId) &&
                   services.GetRequiredService<IUserOperationClaimRepository>().GetList(x => x.UOC_UserID == userId && x.UOC_OperationClaimID == claimId).Count > 0;
        }

        /// <summary>Creates the schema on SQLite and, when there is no user yet, the admin user with every operation claim.</summary>
        public static IServiceProvider InitializeContentManagement(this IServiceProvider provider)
        {
            using var db = provider.GetRequiredService<IDbContextFactory<CmsDbContext>>().CreateDbContext();
            // Only SQLite gets EnsureCreated; on SQL Server the tables must already exist, or the
            // Users query below fails.
            if (db.Database.IsSqlite()) db.Database.EnsureCreated();
            // Seeding runs only while the user table is empty, so it never touches the users or
            // claims of a store that already has users.
            if (db.Users.Any()) return provider;
            HashingHelper.CreatePasswordHash(AdminPassword, out var hash, out var salt);
            var admin = new User { USR_Name = "Admin", USR_Email = AdminEmail, USR_PasswordHash = hash, USR_PasswordSalt = salt, USR_UsePublish = true, USR_Type = 2 };
            db.Users.Add(admin);
            // Saved first so the database assigns admin.USR_ID before the claim rows reference it.
            db.SaveChanges();
            // One row per existing operation claim: with claims 1, 2 and 5 the admin gets three
            // rows; an empty OperationClaims table leaves the admin with no permission policy
            // passing.
            db.UserOperationClaims.AddRange(db.OperationClaims.Select(c => c.OC_ID).ToList().Select(id => new UserOperationClaim { UOC_UserID = admin.USR_ID, UOC_OperationClaimID = id }));
            db.SaveChanges();
            return provider;
        }
    }
}
