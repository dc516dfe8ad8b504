/*
 * Turns an unplaced component into a model tree: the constructor copies the entity's own columns,
 * then calls itself for each sub-component, so nested components become nested models.
 */
namespace Dashboard.Backend.Controllers
{
    public partial class PageComponentController
    {
        public partial class PageComponentModel
        {
            /// <summary>
            /// A model for a component that is not placed on a page yet (the dummy listing): its own
            /// columns, and its sub-components as children.
            /// </summary>
            public PageComponentModel(DAL.Entity.Component component, bool showpassives)
            {
                // The loaded navigation wins; the repository is queried by COM_TypeID only when it
                // is null.
                var type = component.ComponentType ?? _componentTypeRepository.Get(x => x.CMT_ID == component.COM_TypeID);
                // With no attached Pcom, id and pageID are 0.
                id = component.Pcom?.PCOM_ID ?? 0;
                pageID = component.Pcom?.PCOM_PageID ?? 0;
                componentID = component.COM_ID;
                order = porder = component.COM_Order ?? 0;
                name = componentName = component.COM_Name;
                status = componentstatus = component.COM_Status.ToString();
                parentID = component.COM_ParentID;
                showInList = component.COM_ShowInList ?? false;
                properties = new PropertyModelV2(component.COM_Properties);
                typeSlug = type?.CMT_Slug;
                // Unless showpassives is set, children whose status is not above 0 (null included)
                // are dropped at every level; siblings sort by order, a null COM_Order counting as
                // 0.
                childComponents = (component.SubComponents ?? new List<DAL.Entity.Component>())
                    .Where(t => showpassives || t.COM_Status > 0)
                    .Select(t => new PageComponentModel(t, showpassives)).OrderBy(t => t.order).ToList();
            }
        }
    }
}
