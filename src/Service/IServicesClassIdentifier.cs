namespace Dashboard.Backend.Service;

/// <summary>
/// Marks the assembly that holds the MediatR handlers.
/// </summary>
public interface IServicesClassIdentifier
{
}
