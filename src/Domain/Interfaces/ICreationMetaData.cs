using System;

namespace Dashboard.Backend.Domain.Interfaces
{
    /// <summary>
    /// Every audit field is nullable or a string, so a record may have no creator or updater set.
    /// This differs from IHasCreationMetaData, which has a non-nullable CreatedBy and a CreateDate.
    /// </summary>
    public interface ICreationMetaData
    {
        /// <value>
        /// The created by.
        /// </value>
        public Guid? CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        /// <value>
        /// The creation date.
        /// </value>
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Gets or sets the name of the created.
        /// </summary>
        /// <value>
        /// The name of the created.
        /// </value>
        public string CreatedName { get; set; }

        /// <value>
        /// The updated by.
        /// </value>
        public Guid? UpdatedBy { get; set; }

        /// <value>
        /// The update date.
        /// </value>
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Gets or sets the name of the updated.
        /// </summary>
        /// <value>
        /// The name of the updated.
        /// </value>
        public string UpdatedName { get; set; }
    }
}
