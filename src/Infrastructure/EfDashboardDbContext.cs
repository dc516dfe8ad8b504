using Dashboard.Backend.Domain;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Widgets;
using Microsoft.EntityFrameworkCore;
using Dashboard.Backend.Domain.Interfaces;
using Microsoft.AspNetCore.Http;
using Dashboard.Backend.Domain.Models.Filters;
using Microsoft.Extensions.Options;
using System.Linq;
using System.Security.Claims;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Dashboard.Backend.Infrastructure;

/// <summary>
/// Context that stamps audit fields on ICreationMetaData entities whenever changes are saved
/// through the two overrides below.
/// </summary>
public class EfDashboardDbContext : DbContext
{
    private readonly IOptions<DashboardSettings> _appSettings;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public DbSet<DataSource> DataSources { get; set; }
    public DbSet<Component> Components { get; set; }
    public DbSet<Filter> Filters { get; set; }
    public DbSet<FilterQuery> FilterQueries { get; set; }

    public DbSet<Control> Controls { get; set; }
    public DbSet<SavedFilter> SavedFilters { get; set; }

    public DbSet<DynamicStream> DynamicStreams { get; set; }
    public DbSet<ColumnField> ColumnFields { get; set; }

    public DbSet<AnalysisComponent> AnalysisComponents { get; set; }

    public DbSet<TextFilter> TextFilters { get; set; }
    public DbSet<DateFilter> DateFilters { get; set; }
    public DbSet<MultiSelectFilter> MultiSelectFilters { get; set; }

    public DbSet<DrillDownFilter> DrillDownFilters { get; set; }
    public DbSet<DrillDownControlFilter> DrillDownControlFilters { get; set; }

    public DbSet<ComponentFilter> ComponentFilters { get; set; }
    public DbSet<ControlFilter> ControlFilters { get; set; }

    public DbSet<WidgetFigure> WidgetFigures { get; set; }
    public DbSet<WidgetComponent> WidgetComponents { get; set; }

    public DbSet<DashBoardEntity> Dashboards { get; set; }
    public DbSet<DashboardComponent> DashboardComponents { get; set; }

    public DbSet<DashboardComponentFilter> DashboardComponentFilters { get; set; }
    public DbSet<GeneralComponent> GeneralComponents { get; set; }

    public EfDashboardDbContext(
        DbContextOptions<EfDashboardDbContext> options,
        IOptions<DashboardSettings> appSettings,
        IHttpContextAccessor httpContextAccessor)
        : base(options)
    {
        _appSettings = appSettings;
        _httpContextAccessor = httpContextAccessor;
        
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(EfDashboardDbContext).Assembly);
        // Every mapped table uses the schema from settings unless a configuration sets its own.
        modelBuilder.HasDefaultSchema(_appSettings.Value.DefaultSchema);
    }

    /// <summary>
    /// The SaveChanges and SaveChangesAsync overloads that take acceptAllChangesOnSuccess are not
    /// overridden, so calls to them skip the stamping.
    /// </summary>
    public override int SaveChanges()
    {
        ApplyAuditInformation();
        return base.SaveChanges();
    }

    public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = new CancellationToken())
    {
        ApplyAuditInformation();
        return base.SaveChangesAsync(cancellationToken);
    }
    
        private void ApplyAuditInformation()
    {
               // Deleted and unchanged entries are left alone.
               var entries = ChangeTracker.Entries<ICreationMetaData>()
            .Where(e => e.State == EntityState.Added || e.State == EntityState.Modified);
     
        foreach (var entry in entries)
        {
            if (entry.State == EntityState.Added)
            {
                // DateTime.Now records the server's local time, not UTC.
                entry.Entity.CreatedAt = DateTime.Now;
                // A creator already set on the entity is kept. Only unset values take the current
                // user.
                entry.Entity.CreatedBy = entry.Entity.CreatedBy ?? GetCurrentUserId();
                entry.Entity.CreatedName = entry.Entity.CreatedName ?? GetCurrentUsername();
            }
            else if (entry.State == EntityState.Modified)
            {
                entry.Entity.UpdatedAt = DateTime.Now;
                // Updater fields are always overwritten with the current user.
                entry.Entity.UpdatedBy = GetCurrentUserId();
                entry.Entity.UpdatedName = GetCurrentUsername();
            }
        }
    }
 /// <summary>
 /// Returns Guid.Empty when there is no HTTP context, no NameIdentifier claim, or a claim that is
 /// not a GUID. That value is non-null, so it gets stored.
 /// </summary>
 private Guid GetCurrentUserId()
    {
        var user = _httpContextAccessor.HttpContext?.User;
        
        if (user is null)
            return Guid.Empty;
        
        var userIdString = user.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        
if (Guid.TryParse(userIdString, out var currentUserId))
        {
            return currentUserId;
        }
        
        return Guid.Empty;
    }
    
    private string GetCurrentUsername()
    {
        var user = _httpContextAccessor.HttpContext?.User;
        
        if (user is null)
            return string.Empty;
        
        // Reads the custom "Username" claim type, not ClaimTypes.Name.
        var username = user.FindFirst("Username")?.Value;
        
        return username ?? string.Empty;
    }
}
