namespace Dashboard.Backend.Domain.Interfaces.Resolvers
{
    /// <summary>
    /// Takes no input, so any state it needs must reach the builder before this call.
    /// </summary>
    public interface IChartConfigurationBuilder
    {
        /// <summary>
        /// Generates the configuration.
        /// </summary>
        string GenerateConfiguration();
    }
}
