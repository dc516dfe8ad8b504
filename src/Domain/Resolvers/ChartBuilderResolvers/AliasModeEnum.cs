/*
 * The members carry no explicit numbers, so None, WithAlias and OnlyAlias take 0, 1 and 2.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers
{
    public enum AliasModeEnum
    {
        [Description("None")]
        None,
        [Description("WithAlias")]
        WithAlias,
        [Description("OnlyAlias")]
        OnlyAlias
    }
}
