/*
 * Requires Model to be present, and requires its two stream names, TableName, TableShortName,
 * FileId and Header to be non-empty.
 */
using FluentValidation;

namespace Dashboard.Backend.Service.Stream.Commands.CreateStreamFromFile;

class CreateStreamFromFileCommandValidation : AbstractValidator<CreateStreamFromFileCommand>
{
    public CreateStreamFromFileCommandValidation()
    {
        RuleFor(x => x.Model).NotNull();
        // The field rules read through Model, so they run only when it is there.
        When(x => x.Model != null, () =>
        {
            RuleFor(x => x.Model.StreamNameAr).NotEmpty();
            RuleFor(x => x.Model.StreamNameEn).NotEmpty();
            RuleFor(x => x.Model.TableName).NotEmpty();
            RuleFor(x => x.Model.TableShortName).NotEmpty();
            RuleFor(x => x.Model.FileId).NotEmpty();
            // NotEmpty rejects an empty Header list as well as a null one.
            RuleFor(x => x.Model.Header).NotEmpty();
        });
    }
}
