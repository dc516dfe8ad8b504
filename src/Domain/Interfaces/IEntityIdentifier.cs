/*
 * Gives an entity a readable and writable Guid Id.
 */
using System;

namespace Dashboard.Backend.Domain.Interfaces
{
    public interface IEntityIdentifier
    {
        public Guid Id { get; set; }
    }
}
