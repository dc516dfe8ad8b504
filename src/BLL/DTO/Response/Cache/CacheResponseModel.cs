/*
 * Outcome of a cache operation: a success flag and a message.
 */
namespace Dashboard.Backend.BLL.DTO.Response.Cache
{
    public class CacheResponseModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
