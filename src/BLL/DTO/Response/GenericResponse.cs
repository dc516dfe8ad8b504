/*
 * Result envelopes: GenericResponse with lowercase success, message and data for manager replies,
 * and ServiceResult, whose typed subclass adds Data, for the data services.
 */
namespace Dashboard.Backend.BLL.DTO.Response
{
    public class GenericResponse<T>
    {
        public bool success { get; set; }
        public string message { get; set; }
        public T data { get; set; }
    }

    public class ServiceResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class ServiceResult<T> : ServiceResult
    {
        public T Data { get; set; }
    }
}
