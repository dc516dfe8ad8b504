using System;

namespace Dashboard.Backend.Domain.Interfaces
{
    /// <summary>
    /// Unlike ICreationMetaData, CreatedBy cannot be null here; an unset value is Guid.Empty.
    /// </summary>
    public interface IHasCreationMetaData
    {
        /// <value>
        /// The create by.
        /// </value>
        public Guid CreatedBy { get; set; }

        /// <value>
        /// The create date.
        /// </value>
        public DateTime? CreateDate { get; set; }
    }
}
