/*
 * Named database connection with its provider kind; it starts inactive and supports soft deletion
 * through IsDeleted and DeletedDate.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Models;

public class DataSource : Entity, IActive, ISoftDelete
{
    public string Name { get; set; }
    public string ConnectionString { get; set; }
    public DataSourceEnum DataSourceEnum { get; set; }
    public bool IsActive { get; set; } = false;
    public bool IsDeleted { get ; set ; }
    public DateTime? DeletedDate { get ; set; }
}
