/*
 * Represents a control that owns components, filters and a switch-mode configuration. Component
 * and filter lookups either return lists that are already loaded or delegate to the filter and
 * control repositories. Most repository lookups are scoped by this control's Id, and several are
 * virtual so derived controls can supply them differently. GetModes builds the switch settings
 * from the structured Configuration when it has options, and otherwise from the raw
 * TempConfiguration JSON.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Components;

namespace Dashboard.Backend.Domain.Models.Controls;

using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Controls;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;

public class Control : Entity, IActive, IHasCreationMetaData, IFilter
{

    // Control Title
    public string Name { get; set; }
    // Control Title
    [NotMapped]
    public string NameAr { get; set; }
    //Control code
    public string Code { get; set; }


    //Control Active Status
    public bool IsActive { get; set; }
    /// <summary>
    /// The repository argument is not used here; the method simply returns the DirectComponents
    /// navigation list, which is null when it was not loaded.
    /// </summary>
    public virtual Task<List<Component>?> GetComponents(IFilterRepository filterRepository)
    {

        return Task.FromResult(DirectComponents)!;
    }

    /// <summary>
    /// When options exist, Configuration is serialized and deserialized into
    /// ControlConfigurationSwitchDto, which copies properties whose JSON names match across the two
    /// types.
    /// </summary>
    public virtual Task<ControlConfigurationSwitchDto?> GetModes()
    {
        // A null Configuration or Options makes the lifted comparison false, so the code falls
        // back to TempConfiguration, read for its Switch section. A null TempConfiguration becomes
        // an empty string, which Newtonsoft deserializes to null, so the modes are null.
        return Task.FromResult(Configuration?.Options?.Count > 0 ? JsonConvert.DeserializeObject<ControlConfigurationSwitchDto>(JsonConvert.SerializeObject(Configuration), new JsonSerializerSettings()) : JsonConvert.DeserializeObject<ControlConfigurationDto>(TempConfiguration ?? string.Empty, new JsonSerializerSettings())?.Switch)!;

    }

    public ControlTypeEnum ControlType { get; set; }

    public string? TempConfiguration { get; set; }
    /// <summary>
    /// Starts as an empty instance with no options, so GetModes takes its TempConfiguration branch
    /// until options are added.
    /// </summary>
    public ControlSwitchConfigurationData Configuration { get; set; } = new ControlSwitchConfigurationData();
    public List<Dashboard.Backend.Domain.Models.Filters.Filter>? Filters { get; set; }

    public List<ControlFilter>? DirectControlFilters { get; set; }
    public List<Component>? DirectComponents { get; set; }
    public List<StreamControlFilters> FilterValues { get; set; } = new List<StreamControlFilters>();

    /// <summary>
    /// Only componentId is passed, so the lookup is not scoped by this control's Id.
    /// </summary>
    public async Task<List<ComponentFilter>> GetComponentFilters(Guid componentId, IFilterRepository filterRepository)
    {
        return await filterRepository.GetComponentFilters(componentId);
    }

    public virtual async Task<List<ControlFilter>> GetControlFilters(IFilterRepository filterRepository)
    {
        // Scoped by this control's Id, so the control must already have its key set.
        return await filterRepository.GetControlFilters(Id);
    }

    public virtual async Task<Component?> GetComponentById(Guid componentId, IControlRepository controlRepository)
    {
        // Passes this control's Id along with componentId, so a component that belongs to another
        // control is not returned by this call.
        return await controlRepository.GetComponentById(componentId, Id);
    }

    public virtual async Task<ControlFilter?> GetFilterById(Guid filterId, IFilterRepository filterRepository)
    {
        // Passes the filterId together with this control's Id to the repository.
        return await filterRepository.GetControlFilterByComponentAndControlId(filterId, Id);
    }

    public virtual async Task<List<ControlFilter>> GetFiltersById(List<Guid> filterIds, IFilterRepository filterRepository)
    {
        // All the requested ids are looked up in one repository call, scoped by this control's Id.
        return await filterRepository.GetControlFiltersByControlId(filterIds, Id);
    }

    public Guid CreatedBy { get; set; }
    public DateTime? CreateDate { get; set; }


    public Guid? UpdatedBy { get; set; }
    public DateTime? UpdatedAt { get; set; }
}
