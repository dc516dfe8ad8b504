/*
 * Two members starting at 0, so an unset value equals Other.
 */
using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Enums;

public enum FilterReferenceTypeEnum
{
    [Description("Other")]
    Other =  0,
    [Description("StreamConfigurationFilter")]
    StreamConfigurationFilter = 1
}
