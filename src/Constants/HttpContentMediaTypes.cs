/*
 * Holds shared media-type string constants such as the JSON content type.
 */
namespace Dashboard.Backend.Constants;

internal class HttpContentMediaTypes
{
    public const string JSON = "application/json";
}
