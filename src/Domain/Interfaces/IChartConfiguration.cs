namespace Dashboard.Backend.Domain.Interfaces
{
    /// <summary>
    /// The configuration comes back as a string whose format each implementation decides.
    /// </summary>
    public interface IChartConfiguration
    {
        /// <summary>
        /// Gets the chart configuration.
        /// </summary>
        public string GetChartConfiguration();
    }
}
