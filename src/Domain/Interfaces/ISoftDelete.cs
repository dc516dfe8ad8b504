using System;

namespace Dashboard.Backend.Domain.Interfaces
{
    /// <summary>
    /// IsDeleted and DeletedDate are separate settable values; nothing here ties one to the other.
    /// </summary>
    public interface ISoftDelete
    {
        /// <value>
        ///   <c>true</c> if this instance is deleted; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeleted { get; set; }
        /// <value>
        /// The deleted date.
        /// </value>
        public DateTime? DeletedDate { get; set; }
    }
}
