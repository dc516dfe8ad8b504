/*
 * Search inputs: a plain value with a type id, and a key plus date-range object that serialises
 * itself for URLs.
 */
namespace Dashboard.Backend.BLL.DTO.Response.Site
{
    public class SearchOptions
    {
        public string SearchValue { get; set; }
        public int TypeId { get; set; }
    }

    public class SearchObjectDto
    {
        public string Key { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        /// <summary>
        /// Dates stay strings, and the JSON is percent-encoded so the whole object fits in one
        /// query-string value.
        /// </summary>
        public override string ToString() => Uri.EscapeDataString(System.Text.Json.JsonSerializer.Serialize(this));
    }
}
