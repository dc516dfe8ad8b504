/*
 * Turns a page-component row and its sub-rows into a model tree, and back into insert script text
 * through SqlScript, optionally for the whole sub-tree. The script puts each row before its subs,
 * depth-first: A with subs B (holding C) and D gives A, B, C, D. Each row goes out as held in
 * pcom; the model's status field is not copied onto it.
 */
using Dashboard.Backend.BLL.DTO.Config;
using Dashboard.Backend.DAL.Entity;

namespace Entities.Dtos.PPcom
{
    public class PcomModel
    {
        public PcomModel() { }
        public PcomModel(PageComponent pcom)
        {
            id = pcom.PCOM_ID;
            pageId = pcom.PCOM_PageID;
            status = pcom.PCOM_Status ?? 0;
            componentId = pcom.PCOM_ComponentID;
            // componentModel is set only when PComponent was loaded; otherwise it stays null.
            if (pcom.PComponent != null) componentModel = new ComponentModel { id = pcom.PComponent.COM_ID, component = SqlScript.Scalars(pcom.PComponent) };
            // A null subPcoms gives an empty list, so the sub-tree insert never meets null from
            // this constructor.
            subPcomModels = pcom.subPcoms?.Select(s => new PcomModel(s)).ToList() ?? new List<PcomModel>();
            this.pcom = SqlScript.Scalars(pcom);
        }
        public int id { get; set; }
        public int pageId { get; set; }
        public int status { get; set; }
        public int componentId { get; set; }
        public bool isPublishPackage { get; set; }
        public ComponentModel componentModel { get; set; }
        public List<PcomModel> subPcomModels { get; set; }
        public PageComponent pcom { get; set; }

        /// <summary>The row of this model; with withSubs, the rows of its whole sub-tree follow.</summary>
        public static string InsertScriptFromPcomModel(PcomModel model, BaseConfig config, ProxyConfig proxy, bool withSubs) =>
            SqlScript.Insert(model.pcom) + (withSubs && model.subPcomModels != null ? string.Concat(model.subPcomModels.Select(s => InsertScriptFromPcomModel(s, config, proxy, true))) : "");

        public static string DeleteQueryPCOM_PAGE_COMPONENT(int id) => SqlScript.Delete<PageComponent>(id);
    }

    public class ComponentModel
    {
        public int id { get; set; }
        public Component component { get; set; }

        public static string AddComponentQuery(ComponentModel model) => SqlScript.Insert(model?.component);
    }
}
