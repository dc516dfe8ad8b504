/*
 * Holds a query's result: rows as object arrays, headers and their display names, TableCount and
 * the query text.
 */
namespace Dashboard.Dto.Database;

public class QueryRunnerDto
{
    public List<object[]> Data { get; set; }
    public List<string> Headers { get; set; }
    public List<string> HeadersDisplayName { get; set; }
    public int TableCount { get; set; }
    public string Query { get; set; }
}
