/*
 * Base class for entities with a Guid identity and creation and update audit fields, giving them
 * identity-based equality. Equals, both equality operators and GetHashCode combine the entity's
 * runtime type with its Id. GetUnproxiedType first unwraps proxy subclasses, so a proxy compares
 * equal to a plain instance of the same entity.
 */
using Dashboard.Backend.Domain.Interfaces;
using System;

namespace Dashboard.Backend.Domain;

public abstract class Entity : IEntityIdentifier, ICreationMetaData
{
    public virtual Guid Id { get; set; }
    public virtual Guid? CreatedBy { get; set; }
    public virtual DateTime? CreatedAt { get; set; }
    public string? CreatedName { get; set; }
    public virtual Guid? UpdatedBy { get; set; }
    public virtual DateTime? UpdatedAt { get; set; }
    public string? UpdatedName { get; set; }

    protected Entity() { }

    protected Entity(Guid id)
    {
        Id = id;
    }

    public override bool Equals(object? obj)
    {
        if (obj is not Entity other)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        if (GetUnproxiedType(this) != GetUnproxiedType(other))
            return false;

        // An entity whose Id is still the default Guid equals only itself by reference, so two
        // unsaved entities never compare equal.
        if (Id.Equals(default) || other.Id.Equals(default))
            return false;

        return Id.Equals(other.Id);
    }

    public static bool operator ==(Entity? a, Entity? b)
    {
        if (a is null && b is null)
            return true;

        if (a is null || b is null)
            return false;

        return a.Equals(b);
    }

    public static bool operator !=(Entity? a, Entity? b)
    {
        return !(a == b);
    }

    public override int GetHashCode()
    {
        return (GetUnproxiedType(this).ToString() + Id).GetHashCode();
    }

    internal static Type GetUnproxiedType(object obj)
    {
        var type = obj.GetType();
        var typeString = type.ToString();
        // A type whose name contains "Castle.Proxies." or ends in "Proxy" is treated as a proxy
        // subclass and replaced by its base type.
        if (typeString.Contains("Castle.Proxies.") || typeString.EndsWith("Proxy"))
        {
            return type.BaseType;
        }

        return type;
    }
}
