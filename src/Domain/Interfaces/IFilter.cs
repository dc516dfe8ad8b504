/*
 * Exposes a Filter list through an internal member, so only this assembly can reach it.
 */
using System.Collections.Generic;
using Dashboard.Backend.Domain.Models.Filters;

namespace Dashboard.Backend.Domain.Interfaces
{
    public interface IFilter
    {
        internal List<Filter> Filters { get; set; }
    }
}
