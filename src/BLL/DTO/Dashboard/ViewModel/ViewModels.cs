/*
 * Dashboard request wrappers: a component with its sub-components, uploaded files with a target
 * TypeId and Name, a Form entity, and a menu DTO.
 */
using Dashboard.Backend.DAL.DTO;
using Dashboard.Backend.DAL.DTO.Menu;
using Microsoft.AspNetCore.Http;

namespace Dashboard.Backend.BLL.DTO.Dashboard.ViewModel
{
    public class ComponentViewModel
    {
        public ComponentDto ComponentDto { get; set; }
        public List<ComponentDto> SubComponents { get; set; }
    }

    public class FileViewModel
    {
        public int TypeId { get; set; }
        public string Name { get; set; }
        public List<IFormFile> Files { get; set; }
    }

    public class FormViewModel
    {
        public global::Dashboard.Backend.DAL.Entity.Form Form { get; set; }
    }

    public class MenuViewModel
    {
        public MenuDto MenuDto { get; set; }
    }
}
