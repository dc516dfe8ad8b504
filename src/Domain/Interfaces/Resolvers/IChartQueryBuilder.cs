namespace Dashboard.Backend.Domain.Interfaces.Resolvers
{
    /// <summary>
    /// Unlike the configuration builder, this receives its input per call as a QueryBuilderDto.
    /// </summary>
    public interface IChartQueryBuilder
    {
        /// <summary>
        /// Generates the query.
        /// </summary>
        string GenerateQuery(QueryBuilderDto QueryBuilderDto);
    }
}
