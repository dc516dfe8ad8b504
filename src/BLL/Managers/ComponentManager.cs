/*
 * Reads and changes the tree of Component rows and lists the component types. Every read goes
 * through Load or Query and ends in ToDto, which parses the JSON properties and copies the type
 * name before mapping. Create and Edit both use the private Save, which sets parent, slug, create
 * date and null defaults before writing. Copy clones a whole subtree through the recursive
 * CopyTree. DeleteAsync gathers the subtree level by level and refuses if any node is placed on a
 * page. Each change writes a Dashboard log entry with the acting user and the client IP.
 */
using AutoMapper;
using Dashboard.Backend.BLL.DTO.Dashboard.ViewModel;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Helpers;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.BLL.Services;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.DTO;
using Dashboard.Backend.DAL.Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using static Dashboard.Backend.DAL.Enums.Enums;

namespace Dashboard.Backend.BLL.Managers
{
    public class ComponentTypeManager : IComponentTypeManager
    {
        private readonly IComponentTypeService _componentTypeService;
        private readonly IMapper _mapper;

        public ComponentTypeManager(IComponentTypeService componentTypeService, IMapper mapper)
        {
            _componentTypeService = componentTypeService;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns every component type, unfiltered, and always reports success.
        /// </summary>
        public GenericResponse<List<ComponentTypeDto>> GetAll() =>
            new() { success = true, data = _mapper.Map<List<ComponentTypeDto>>(_componentTypeService.GetList().Data) };
    }

    /// <summary>Components are the templates placed on pages; sub-components hang under COM_ParentID.</summary>
    public class ComponentManager : ServiceBase, IComponentManager
    {
        private readonly IMapper _mapper;
        private readonly ILogService _logService;

        public ComponentManager(IDbContextFactory<CmsDbContext> factory, IMapper mapper, ILogService logService) : base(factory)
        {
            _mapper = mapper;
            _logService = logService;
        }

        /// <summary>
        /// Changes the entity itself: it fills the properties and TypeName fields that the mapper
        /// reads, so the DTO carries parsed properties instead of raw JSON text. A null or empty
        /// COM_Properties gives null properties. Invalid JSON throws.
        /// </summary>
        ComponentDto ToDto(Component component)
        {
            component.properties = string.IsNullOrEmpty(component.COM_Properties) ? null : JsonConvert.DeserializeObject<PropertyModel>(component.COM_Properties);
            // If ComponentType was not included in the query, TypeName is null.
            component.TypeName = component.ComponentType?.CMT_Name;
            return _mapper.Map<ComponentDto>(component);
        }

        /// <summary>
        /// Includes ComponentType so ToDto can fill in the type name. Returns null for an unknown
        /// id.
        /// </summary>
        Component Load(int id) => Query<Component>(q => q.Where(c => c.COM_ID == id).Include(c => c.ComponentType)).FirstOrDefault();

        public GenericResponse<List<ComponentDto>> GetAll(int parentId, bool onlyActive)
        {
            // 0 stands for the top level, whose rows have a null COM_ParentID. Comparing against
            // the null int? matches those rows.
            int? parent = parentId == 0 ? null : parentId;
            // onlyActive keeps only rows with COM_Status above 0. Results are sorted by COM_Order.
            var list = Query<Component>(q => q.Where(c => c.COM_ParentID == parent && (!onlyActive || c.COM_Status > 0)).Include(c => c.ComponentType).OrderBy(c => c.COM_Order));
            return new() { success = true, data = list.Select(ToDto).ToList() };
        }

        public GenericResponse<ComponentDto> GetById(int id)
        {
            var component = Load(id);
            return component == null ? new() { message = "Bileşen bulunamadı" } : new() { success = true, data = ToDto(component) };
        }

        /// <summary>Adds the component and the sub-components given with it.</summary>
        public GenericResponse<object> Create(ComponentViewModel vm, int userId, HttpRequest request)
        {
            // A new component is always stored at the top level, because Save replaces any parent
            // in the DTO with the null passed here.
            var component = Save(vm.ComponentDto, null);
            if (component == null) return new() { message = "Bileşen eklenemedi" };
            // Each given sub-component is saved as a new child of the new component. A null list
            // adds none.
            foreach (var sub in vm.SubComponents ?? new List<ComponentDto>()) Save(sub, component.COM_ID);
            // The log gets no old value and the whole view model as the new value.
            _logService.AddLog(userId.ToString(), "COM_COMPONENT", "ADD", component.COM_ID, true, LogType.Dashboard, GenericHelper.GetIPAddress(request), null, vm);
            // Reloads the row so the reply has the type name and the stored values.
            return new() { success = true, data = ToDto(Load(component.COM_ID)) };
        }

        /// <summary>Updates the component; given sub-components with an id are updated, those without are added.</summary>
        public GenericResponse<object> Edit(ComponentViewModel vm, int userId, HttpRequest request)
        {
            // The stored row supplies the parent and create date that Save keeps, plus the old
            // value for the log.
            var old = Load(vm.ComponentDto.Id);
            if (old == null) return new() { message = "Bileşen bulunamadı" };
            // Passing old.COM_ParentID keeps the component under its current parent; a parent sent
            // in the DTO is ignored.
            var component = Save(vm.ComponentDto, old.COM_ParentID, old);
            // A sub-component with Id above 0 is loaded and updated under this component. One with
            // Id 0 is added as a new child. Sub-components missing from the list are neither
            // changed nor removed.
            foreach (var sub in vm.SubComponents ?? new List<ComponentDto>()) Save(sub, component.COM_ID, sub.Id > 0 ? Load(sub.Id) : null);
            _logService.AddLog(userId.ToString(), "COM_COMPONENT", "EDIT", component.COM_ID, true, LogType.Dashboard, GenericHelper.GetIPAddress(request), ToDto(old), vm);
            return new() { success = true, data = ToDto(Load(component.COM_ID)) };
        }

        /// <summary>
        /// Builds a new entity from the DTO instead of changing existing, so every mapped field is
        /// overwritten. existing only decides Added versus Modified and supplies the create date.
        /// Returns null when the base save fails.
        /// </summary>
        Component Save(ComponentDto dto, int? parentId, Component existing = null)
        {
            var component = _mapper.Map<Component>(dto);
            component.COM_ParentID = parentId;
            component.COM_Slug = string.IsNullOrEmpty(dto.Slug) ? GenericHelper.GenerateSeoLink(dto.Name) : dto.Slug;
            // Updates keep the first create date; new rows get the current local time.
            component.COM_CreateDate = existing?.COM_CreateDate ?? DateTime.Now;
            // The profile writes missing properties as the text "null", which the page component models cannot read.
            if (dto.Properties == null) component.COM_Properties = null;
            // The page component models read COM_ShowInList as a value: a missing flag is stored as false.
            component.COM_ShowInList ??= false;
            var result = base.Save(component, existing == null ? EntityState.Added : EntityState.Modified);
            return result.Success ? component : null;
        }

        /// <summary>
        /// The copy stays under the original's parent. Its top node gets the " - Kopya" suffix and
        /// a new slug. Sub-components keep their names.
        /// </summary>
        public GenericResponse<object> Copy(int componentId, int userId, HttpRequest request)
        {
            var original = Load(componentId);
            if (original == null) return new() { message = "Bileşen bulunamadı" };
            var copy = CopyTree(original, original.COM_ParentID, " - Kopya");
            // The log has no old value and the copy as the new value.
            _logService.AddLog(userId.ToString(), "COM_COMPONENT", "COPY", copy.COM_ID, true, LogType.Dashboard, GenericHelper.GetIPAddress(request), null, ToDto(copy));
            return new() { success = true, data = ToDto(Load(copy.COM_ID)) };
        }

        /// <summary>
        /// Copies depth-first. It saves this node first so its new COM_ID exists, then copies each
        /// child of source under it with an empty suffix. Every copied node gets a new id and the
        /// current date.
        /// </summary>
        Component CopyTree(Component source, int? parentId, string suffix)
        {
            var copy = new Component
            {
                COM_ParentID = parentId, COM_Order = source.COM_Order, COM_Status = source.COM_Status, COM_ShowInList = source.COM_ShowInList, COM_TypeID = source.COM_TypeID,
                COM_Name = source.COM_Name + suffix, COM_Slug = source.COM_Slug, COM_Properties = source.COM_Properties, COM_CreateDate = DateTime.Now
            };
            // This first save assigns COM_ID, which the slug below and the child copies need.
            base.Save(copy, EntityState.Added);
            // Only the root of the copy passes this test, since children get the new parent id.
            // For example, slug "hero" on a copy with id 42 becomes "hero-42".
            if (parentId == source.COM_ParentID)
            {
                // A copied top-level component needs its own slug: pages pick components by slug.
                copy.COM_Slug = $"{source.COM_Slug}-{copy.COM_ID}";
                base.Save(copy, EntityState.Modified);
            }
            // Children are read from source, not from the copy, so the newly added copies never
            // appear in the list being walked.
            foreach (var sub in Query<Component>(q => q.Where(c => c.COM_ParentID == source.COM_ID))) CopyTree(sub, copy.COM_ID, "");
            return copy;
        }

        /// <summary>A component still placed on a page is kept; otherwise it goes with its sub-components.</summary>
        public Task<GenericResponse<object>> DeleteAsync(int componentId, int userId, HttpRequest request)
        {
            var component = Load(componentId);
            if (component == null) return Task.FromResult(new GenericResponse<object> { message = "Bileşen bulunamadı" });
            // One context serves the whole subtree walk and all the deletes.
            using var db = Factory.CreateDbContext();
            var ids = new List<int>();
            // Walks the tree breadth-first: each pass fetches the children of the previous level
            // until a level comes back empty. InsertRange(0, …) puts deeper levels first. For 1 →
            // 2,3 → 4 the list becomes 4,2,3,1, so children come before their parents.
            for (var level = new List<int> { componentId }; level.Count > 0; level = db.Components.Where(c => c.COM_ParentID != null && level.Contains(c.COM_ParentID.Value)).Select(c => c.COM_ID).ToList())
                ids.InsertRange(0, level);
            // If any node in the subtree is placed on a page, nothing is deleted.
            if (db.PageComponents.Any(p => ids.Contains(p.PCOM_ComponentID)))
                return Task.FromResult(new GenericResponse<object> { message = "Bileşen sayfalarda kullanıldığı için silinemez" });
            // ExecuteDelete runs one DELETE per id directly in the database, in child-first order,
            // so a parent goes only after its children.
            foreach (var id in ids) db.Components.Where(c => c.COM_ID == id).ExecuteDelete();
            // component was loaded before the deletes, so it still supplies the old value for the
            // log.
            _logService.AddLog(userId.ToString(), "COM_COMPONENT", "DELETE", componentId, true, LogType.Dashboard, GenericHelper.GetIPAddress(request), ToDto(component), null);
            return Task.FromResult(new GenericResponse<object> { success = true, data = componentId });
        }
    }
}
