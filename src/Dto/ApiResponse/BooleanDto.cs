/*
 * Reports whether an operation succeeded, with a message alongside the flag.
 */
namespace Dashboard.Dto.ApiResponse;

public class BooleanDto
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
}
