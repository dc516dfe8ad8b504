/*
 * Runs the FluentValidation validators registered for a MediatR request before the rest of the
 * pipeline, and throws instead of calling next when any of them reports a failure.
 */
using FluentValidation;
using MediatR;

namespace Dashboard.Backend.Api.Pipeline;

public sealed class ValidationBehavior<TRequest, TResponse>
    : IPipelineBehavior<TRequest, TResponse>
    where TRequest : class, IRequest<TResponse>
{
    private readonly IEnumerable<IValidator<TRequest>> _validators;

    public ValidationBehavior(IEnumerable<IValidator<TRequest>> validators) =>
        _validators = validators;

    public async Task<TResponse> Handle(
        TRequest request,
        RequestHandlerDelegate<TResponse> next,
        CancellationToken cancellationToken)
    {
        // With no validators the request passes straight through, without building a validation
        // context.
        if (!_validators.Any())
            return await next();

        var context = new ValidationContext<TRequest>(request);

        // Failures are grouped by property name, and duplicate messages are dropped. If two
        // validators both report "Name is required" for Name, that message appears once.
        Dictionary<string, string[]> errorsDictionary = _validators
            .Select(x => x.Validate(context))
            .SelectMany(x => x.Errors)
            .Where(x => x != null)
            .GroupBy(
                x => x.PropertyName,
                x => x.ErrorMessage,
                (propertyName, errorMessages) => new
                {
                    Key = propertyName,
                    Values = errorMessages.Distinct().ToArray()
                })
            .ToDictionary(x => x.Key, x => x.Values);

        if (errorsDictionary.Any())
        {
            // Only the distinct messages, joined by "; ", reach the exception. The property names
            // used for grouping are not included in the message.
            throw new ValidationException(string.Join("; ", errorsDictionary.Values.SelectMany(x => x)));
        }

        return await next();
    }
}
