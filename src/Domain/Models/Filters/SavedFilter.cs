/*
 * A user's named filter for one control, stored as rule text and flagged as private or public and
 * as advanced or not.
 */
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Models.Filters
{
    public class SavedFilter : Entity
    {
        public Guid UserId { get; set; }
        public Guid ControlId { get; set; }
        public string FilterName { get; set; }
        public string FilterRules { get; set; } // Store JSON representation of filter
        public bool IsPrivate { get; set; } = false; // Defaults to public
        public bool IsAdvancedFilter { get; set; }
    }
}
