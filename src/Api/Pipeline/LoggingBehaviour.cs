/*
 * Logs every MediatR request once, by type name and with the request object as a structured
 * argument, then awaits the rest of the pipeline and returns its response untouched.
 */
using MediatR;
using Microsoft.Extensions.Logging;

namespace Dashboard.Backend.Api.Pipeline;

/// <summary>
/// Logs each request by name and content before passing it on.
/// </summary>
public sealed class LoggingBehaviour<TRequest, TResponse>
    : IPipelineBehavior<TRequest, TResponse>
    where TRequest : notnull
{
    private readonly ILogger<LoggingBehaviour<TRequest, TResponse>> _logger;

    public LoggingBehaviour(ILogger<LoggingBehaviour<TRequest, TResponse>> logger) =>
        _logger = logger;

    public async Task<TResponse> Handle(
        TRequest request,
        RequestHandlerDelegate<TResponse> next,
        CancellationToken cancellationToken)
    {
        _logger.LogInformation("Handling {RequestName}: {@Request}", typeof(TRequest).Name, request);

        // Nothing is logged after next() returns, so responses and exceptions from later steps
        // pass through without a log entry here.
        return await next();
    }
}
