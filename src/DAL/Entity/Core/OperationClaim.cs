/*
 * Maps the operation claim table; the context seeds its rows from CmsDbContext.Claims with status
 * 1.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dashboard.Backend.DAL.Entity.Core
{
    [Table("OC_OPERATION_CLAIM", Schema = "dbo")]
    public class OperationClaim
    {
        [Key] public int OC_ID { get; set; }
        public string OC_Name { get; set; }
        public int? OC_Status { get; set; }
    }
}
