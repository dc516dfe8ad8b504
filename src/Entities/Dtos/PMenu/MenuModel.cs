/*
 * Builds a menu tree from flat menu rows, and turns a model back into insert or delete script text
 * through SqlScript.
 */
using Dashboard.Backend.BLL.DTO.Config;
using Dashboard.Backend.DAL.Entity;

namespace Entities.Dtos.PMenu
{
    public class MenuModel
    {
        public MenuModel() { }
        public MenuModel(Menu menu, List<Menu> all)
        {
            id = menu.MNU_ID;
            parentID = menu.MNU_ParentID;
            status = menu.MNU_Status ?? 0;
            this.menu = SqlScript.Scalars(menu);
            // Every node rescans all for rows whose parent is its own id. Rows 1, 2 (parent 1) and
            // 3 (parent 2) give 1 holding 2, which holds 3. Leaves get empty lists, and a parent
            // cycle recurses without end.
            submenus = all.Where(m => m.MNU_ParentID == menu.MNU_ID).Select(m => new MenuModel(m, all)).ToList();
        }
        public int id { get; set; }
        public int? parentID { get; set; }
        public int status { get; set; }
        public bool isPublishPackage { get; set; }
        public Menu menu { get; set; }
        public List<MenuModel> submenus { get; set; }

        /// <summary>The row with the model's status (a withdrawal sends status 0).</summary>
        public static string InsertScriptFromMenuModel(MenuModel model, BaseConfig config, ProxyConfig proxy)
        {
            model.menu.MNU_Status = model.status;
            return SqlScript.Insert(model.menu);
        }

        public static string DeleteScriptFromMNU_MENU(int id) => SqlScript.Delete<Menu>(id);
    }
}
