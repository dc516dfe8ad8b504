/*
 * Validates an object through an IDataResolverStrategy and returns the resulting sequence of
 * DataAnnotations ValidationResult values.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Interfaces
{
    public interface IValidation
    {
        public IEnumerable<ValidationResult> Validate(IDataResolverStrategy dataResolverStrategy);
    }
}
