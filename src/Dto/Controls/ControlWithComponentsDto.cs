/*
 * Carries a control with its code, type and both names. It holds its switch settings twice,
 * wrapped in Configuration and directly as Modes, plus the components it contains.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.DataRequest;

namespace Dashboard.Dto.Controls;

public class ControlWithComponentsDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string NameAr { get; set; }
    public string Code { get; set; }
    public ControlTypeEnum ControlTypeId { get; set; }
    public ControlConfigurationDto Configuration { get; set; }
    public ControlConfigurationSwitchDto Modes { get; set; }
    public List<ComponentDataDto> ComponentList { get; set; }
}
