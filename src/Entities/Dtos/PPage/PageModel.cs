/*
 * Converts a page row to a model, parsing its languages from JSON and attaching its page type when
 * that was loaded. It converts a model back to insert or update script text through Row, which
 * first copies the model's status and languages onto the page row the model holds.
 */
using Dashboard.Backend.BLL.DTO.Response.Page;
using Dashboard.Backend.DAL.Entity;
using Newtonsoft.Json;

namespace Entities.Dtos.PPage
{
    public class PageModel
    {
        public PageModel() { }
        public PageModel(Page page)
        {
            id = page.PAG_ID;
            parentId = page.PAG_ParentID;
            typeId = page.PAG_TypeID ?? 0;
            status = page.PAG_Status ?? 0;
            this.page = SqlScript.Scalars(page);
            // A null or empty language column gives an empty list, never null.
            languages = string.IsNullOrEmpty(page.PAG_Language) ? new List<Language>() : JsonConvert.DeserializeObject<List<Language>>(page.PAG_Language);
            // typeModel stays null when PageType was not loaded with the page.
            if (page.PageType != null) typeModel = new PageTypeModel { id = page.PageType.PGT_ID, pageType = SqlScript.Scalars(page.PageType) };
        }
        public int id { get; set; }
        public int? parentId { get; set; }
        public int typeId { get; set; }
        public int status { get; set; }
        public bool isPublishPackage { get; set; }
        public List<Language> languages { get; set; }
        public PageTypeModel typeModel { get; set; }
        public Page page { get; set; }

        /// <summary>The row as sent: its status and languages are the model's (a withdrawal sends status 0).</summary>
        static Page Row(PageModel model)
        {
            model.page.PAG_Status = model.status;
            // A null languages list keeps the row's existing text, while an empty list is written
            // as [], so a page read with an empty column goes back holding [].
            if (model.languages != null) model.page.PAG_Language = JsonConvert.SerializeObject(model.languages);
            return model.page;
        }

        public static string UpdatePageQuery(PageModel model) => SqlScript.Update(Row(model));

        public static string AddPageQuery(PageModel model) => SqlScript.Insert(Row(model));
    }

    public class PageTypeModel
    {
        public int id { get; set; }
        public PageType pageType { get; set; }

        public static string AddPageTypeQuery(PageTypeModel model) => SqlScript.Insert(model?.pageType);
    }
}
