/*
 * Maps each content table to a class through Table, Key and ForeignKey attributes, with column
 * names taken from the property names. Parent–child trees (pages, page components, components,
 * menus) are self-references through a nullable parent id and a list navigation. Members marked
 * NotMapped are never read from or written to the database; code fills them after loading.
 * CmsDbContext makes every string and byte-array column optional and sets every relationship to
 * restrict deletes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dashboard.Backend.DAL.Entity
{
    [Table("PAG_PAGE", Schema = "dbo")]
    public class Page
    {
        [Key] public int PAG_ID { get; set; }
        public int? PAG_ParentID { get; set; }
        public int? PAG_TypeID { get; set; }
        public int? PAG_Order { get; set; }
        public int? PAG_Version { get; set; }
        public int? PAG_Status { get; set; }
        /// <summary>
        /// Non-nullable, so the column is required and a new page starts at 0.
        /// </summary>
        public int PAG_PublishStatus { get; set; }
        public int? PAG_CreatorID { get; set; }
        public string PAG_Title { get; set; }
        public string PAG_Slug { get; set; }
        public string PAG_OldSlug { get; set; }
        public string PAG_Lang { get; set; }
        public string PAG_Language { get; set; }
        public string PAG_Metadescription { get; set; }
        public string PAG_Metatag { get; set; }
        public string PAG_Metatitle { get; set; }
        public string PAG_ExtraMetaTag { get; set; }
        public string PAG_CssClass { get; set; }
        public string PAG_RedirectUrl { get; set; }
        public string PAG_Link { get; set; }
        public DateTime? PAG_CreateDate { get; set; }
        public DateTime? PAG_ModifyDate { get; set; }
        public DateTime? PAG_OnlineDate { get; set; }
        public DateTime? PAG_OfflineDate { get; set; }
        public bool? PAG_ShowInSearch { get; set; }
        public bool? PAG_ShowInSitemap { get; set; }
        /// <summary>
        /// The four NotMapped members below exist only in memory and hold their default values
        /// after every query.
        /// </summary>
        [NotMapped] public string PAG_TypeName { get; set; }
        [NotMapped] public string Preview { get; set; }
        [NotMapped] public bool HasSubPage { get; set; }
        [NotMapped] public Page PageSub { get; set; }
        [ForeignKey(nameof(PAG_TypeID))] public PageType PageType { get; set; }
        /// <summary>
        /// ForeignKey on a list names the key on the other end, here PAG_ParentID on Page itself:
        /// the list holds pages whose parent is this page.
        /// </summary>
        [ForeignKey(nameof(PAG_ParentID))] public List<Page> PageSubList { get; set; }
    }

    [Table("PCOM_PAGE_COMPONENT", Schema = "dbo")]
    public class PageComponent
    {
        [Key] public int PCOM_ID { get; set; }
        /// <summary>
        /// Page and component ids are required ints; container, parent and main ids are optional.
        /// </summary>
        public int PCOM_PageID { get; set; }
        public int PCOM_ComponentID { get; set; }
        /// <summary>
        /// No navigation points at a container, so this is a plain column with no relationship
        /// configured.
        /// </summary>
        public int? PCOM_ContainerID { get; set; }
        public int? PCOM_Order { get; set; }
        public int? PCOM_Status { get; set; }
        public int? PCOM_ValueInt { get; set; }
        public DateTime? PCOM_ValueDate { get; set; }
        public int? PCOM_ParentID { get; set; }
        /// <summary>
        /// A plain column like PCOM_ContainerID; only PCOM_ParentID backs a navigation.
        /// </summary>
        public int? PCOM_MainPcomID { get; set; }
        public DateTime? PCOM_CreateDate { get; set; }
        public string PCOM_Name { get; set; }
        public string PCOM_Value { get; set; }
        public string PCOM_ValueTag { get; set; }
        public string PCOM_Properties { get; set; }
        [ForeignKey(nameof(PCOM_ComponentID))] public Component PComponent { get; set; }
        /// <summary>
        /// Child page components are rows whose PCOM_ParentID equals this PCOM_ID.
        /// </summary>
        [ForeignKey(nameof(PCOM_ParentID))] public List<PageComponent> subPcoms { get; set; }
        [ForeignKey(nameof(PCOM_PageID))] public Page Page { get; set; }
    }

    [Table("COM_COMPONENT", Schema = "dbo")]
    public class Component
    {
        [Key] public int COM_ID { get; set; }
        public int? COM_ParentID { get; set; }
        public int? COM_Order { get; set; }
        /// <summary>
        /// An int status; the NotMapped bool Status below is a separate in-memory flag that
        /// GetDetail sets to COM_Status &gt; 0.
        /// </summary>
        public int? COM_Status { get; set; }
        public bool? COM_ShowInList { get; set; }
        public int? COM_TypeID { get; set; }
        public string COM_Name { get; set; }
        public string COM_Slug { get; set; }
        /// <summary>
        /// Raw JSON text; GetDetail parses it into the properties member, and PageComponentModel
        /// passes it to PropertyModelV2.
        /// </summary>
        public string COM_Properties { get; set; }
        public DateTime? COM_CreateDate { get; set; }
        [NotMapped] public PropertyModel properties { get; set; }
        /// <summary>
        /// Under a camel-case naming policy both members would get the JSON name "properties"; the
        /// two JsonIgnore attributes keep this one out of System.Text.Json and Newtonsoft.Json
        /// output, leaving properties as the only one.
        /// </summary>
        [NotMapped, System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore] public PropertyModel Properties { get; set; }
        [NotMapped] public bool Status { get; set; }
        /// <summary>
        /// Number of page components that use this component, counted by GetDetail; 0 unless that
        /// method filled it.
        /// </summary>
        [NotMapped] public int usecount { get; set; }
        [NotMapped] public string TypeName { get; set; }
        [ForeignKey(nameof(COM_TypeID))] public ComponentType ComponentType { get; set; }
        /// <summary>
        /// Filled outside the database; PageComponentModel reads its PCOM_ID and PCOM_PageID and
        /// uses 0 when it is null.
        /// </summary>
        [NotMapped] public PageComponent Pcom { get; set; }
        /// <summary>
        /// Sub-components are rows whose COM_ParentID equals this COM_ID; PageComponentModel walks
        /// this list recursively.
        /// </summary>
        [ForeignKey(nameof(COM_ParentID))] public List<Component> SubComponents { get; set; }
    }

    /// <summary>
    /// Target of JSON parsing for COM_Properties; it has the same fields as PropertiesDto, with
    /// maxlength kept as text.
    /// </summary>
    public class PropertyModel
    {
        public string description { get; set; }
        public string image { get; set; }
        public bool required { get; set; }
        public string maxlength { get; set; }
        public string filetypes { get; set; }
        public string items { get; set; }
        public string imageSize { get; set; }
        public string pagetype { get; set; }
    }

    /// <summary>
    /// Rows 1 to 14 are seeded from the slug list in CmsDbContext, each with name equal to slug.
    /// </summary>
    [Table("CMT_COMPONENT_TYPE", Schema = "dbo")]
    public class ComponentType
    {
        [Key] public int CMT_ID { get; set; }
        public string CMT_Name { get; set; }
        public string CMT_Slug { get; set; }
        public int? CMT_Status { get; set; }
    }

    [Table("PGT_PAGE_TYPE", Schema = "dbo")]
    public class PageType
    {
        [Key] public int PGT_ID { get; set; }
        public string PGT_Name { get; set; }
        public string PGT_Slug { get; set; }
        public string PGT_CssClass { get; set; }
        public string PGT_Components { get; set; }
        public int? PGT_Status { get; set; }
        public bool? PGT_HasSubPage { get; set; }
    }

    [Table("CON_CONTAINER", Schema = "dbo")]
    public class Container
    {
        [Key] public int CON_ID { get; set; }
        /// <summary>
        /// Required page id, with no navigation to the page.
        /// </summary>
        public int CON_PageID { get; set; }
        public int? CON_ParentID { get; set; }
        public int? CON_Status { get; set; }
        public int? CON_Order { get; set; }
        public string CON_Name { get; set; }
        public string CON_Slug { get; set; }
        public string CON_CSS { get; set; }
        public DateTime? CON_CreateDate { get; set; }
    }

    [Table("MNU_MENU", Schema = "dbo")]
    public class Menu
    {
        [Key] public int MNU_ID { get; set; }
        public int? MNU_ParentID { get; set; }
        public int? MNU_Order { get; set; }
        public int? MNU_Status { get; set; }
        public string MNU_Title { get; set; }
        public string MNU_Url { get; set; }
        public string MNU_Slug { get; set; }
        public string MNU_Icon { get; set; }
        public string MNU_Target { get; set; }
        public string MNU_Class { get; set; }
        public string MNU_Description { get; set; }
        public string MNU_Image { get; set; }
        /// <summary>
        /// Children are menus whose MNU_ParentID equals this MNU_ID.
        /// </summary>
        [ForeignKey(nameof(MNU_ParentID))] public List<Menu> SubMenus { get; set; }
    }

    [Table("SET_SETTING", Schema = "dbo")]
    public class Setting
    {
        [Key] public int SET_ID { get; set; }
        public int? SET_ParentID { get; set; }
        public string SET_Name { get; set; }
        public string SET_Type { get; set; }
        public string SET_Value { get; set; }
        public int? SET_Status { get; set; }
    }

    [Table("FL_FILE", Schema = "dbo")]
    public class File
    {
        [Key] public int FL_ID { get; set; }
        public string FL_Name { get; set; }
        public string FL_Slug { get; set; }
        public string FL_Link { get; set; }
        /// <summary>
        /// No navigation to FileType; TypeName below is NotMapped and must be set by whoever loads
        /// the file.
        /// </summary>
        public int? FL_TypeID { get; set; }
        public DateTime? FL_Date { get; set; }
        public int? FL_Status { get; set; }
        [NotMapped] public string TypeName { get; set; }
    }

    [Table("FLT_FILETYPE", Schema = "dbo")]
    public class FileType
    {
        [Key] public int FLT_ID { get; set; }
        public string FLT_Name { get; set; }
    }

    [Table("FRM_FORM", Schema = "dbo")]
    public class Form
    {
        [Key] public int FRM_ID { get; set; }
        /// <summary>
        /// FRM_Type and FRM_Date are required, since both are non-nullable.
        /// </summary>
        public int FRM_Type { get; set; }
        public DateTime FRM_Date { get; set; }
        /// <summary>
        /// nameof gives the text "FDT_FormID", naming the key on FormData, so this collection holds
        /// the data rows whose FDT_FormID equals FRM_ID.
        /// </summary>
        [ForeignKey(nameof(FormData.FDT_FormID))] public ICollection<FormData> FormDatas { get; set; }
    }

    [Table("FDT_FORM_DATA", Schema = "dbo")]
    public class FormData
    {
        [Key] public int FDT_ID { get; set; }
        public int FDT_FormID { get; set; }
        public string FDT_Name { get; set; }
        public string FDT_Value { get; set; }
    }

    [Table("USR_USER", Schema = "dbo")]
    public class User
    {
        [Key] public int USR_ID { get; set; }
        public string USR_Name { get; set; }
        public string USR_Email { get; set; }
        /// <summary>
        /// Hash and salt are binary columns; the context marks them optional like all byte arrays.
        /// </summary>
        public byte[] USR_PasswordHash { get; set; }
        public byte[] USR_PasswordSalt { get; set; }
        public bool USR_UsePublish { get; set; }
        public string USR_Pages { get; set; }
        public int? USR_Type { get; set; }
        /// <summary>
        /// Holds a role id without a navigation to Role.
        /// </summary>
        public int? USR_RoleID { get; set; }
    }

    [Table("ROL_ROLE", Schema = "dbo")]
    public class Role
    {
        [Key] public int ROL_ID { get; set; }
        public string ROL_Name { get; set; }
        public string ROL_Claims { get; set; }
    }

    [Table("UOC_USER_OPERATION_CLAIM", Schema = "dbo")]
    public class UserOperationClaim
    {
        /// <summary>
        /// A join row pairing a user id with an operation claim id; both ids are required, but no
        /// navigation or constraint links them to User or OperationClaim.
        /// </summary>
        [Key] public int UOC_ID { get; set; }
        public int UOC_UserID { get; set; }
        public int UOC_OperationClaimID { get; set; }
    }

    /// <summary>
    /// Each row carries a user, status and type plus optional ids of a page, menu, file, setting,
    /// page component or container.
    /// </summary>
    [Table("PACKAGE", Schema = "dbo")]
    public class Package
    {
        /// <summary>
        /// Parameterless constructor EF Core uses when materializing rows.
        /// </summary>
        public Package() { }
        /// <summary>
        /// Copies every column except PACK_ID, so the copy keeps key 0 and EF Core treats it as a
        /// new row to insert when added; the source instance is unchanged.
        /// </summary>
        public Package(Package p)
        {
            PACK_UserID = p.PACK_UserID; PACK_Status = p.PACK_Status; PACK_Type = p.PACK_Type; PACK_PageID = p.PACK_PageID;
            PACK_MenuID = p.PACK_MenuID; PACK_FileID = p.PACK_FileID; PACK_SettingID = p.PACK_SettingID; PACK_PcomID = p.PACK_PcomID;
            PACK_ContainerID = p.PACK_ContainerID; PACK_Object = p.PACK_Object; PACK_Note = p.PACK_Note; PACK_CreateDate = p.PACK_CreateDate;
            PACK_ApproveUserID = p.PACK_ApproveUserID; PACK_ApproveDate = p.PACK_ApproveDate;
        }
        [Key] public int PACK_ID { get; set; }
        public int PACK_UserID { get; set; }
        public int PACK_Status { get; set; }
        public int PACK_Type { get; set; }
        public int? PACK_PageID { get; set; }
        public int? PACK_MenuID { get; set; }
        public int? PACK_FileID { get; set; }
        public int? PACK_SettingID { get; set; }
        public int? PACK_PcomID { get; set; }
        public int? PACK_ContainerID { get; set; }
        public string PACK_Object { get; set; }
        public string PACK_Note { get; set; }
        public DateTime? PACK_CreateDate { get; set; }
        public int? PACK_ApproveUserID { get; set; }
        public DateTime? PACK_ApproveDate { get; set; }
    }

    [Table("LOG_LOG", Schema = "dbo")]
    public class Log
    {
        [Key] public int LOG_ID { get; set; }
        /// <summary>
        /// LOG_UserID is a string, while user ids elsewhere are ints.
        /// </summary>
        public string LOG_UserID { get; set; }
        public string LOG_TableName { get; set; }
        public string LOG_Action { get; set; }
        public int? LOG_RecordID { get; set; }
        /// <summary>
        /// LOG_IsSuccess, LOG_Type and LOG_Date are non-nullable and so required.
        /// </summary>
        public bool LOG_IsSuccess { get; set; }
        public int LOG_Type { get; set; }
        public string LOG_IpAddress { get; set; }
        public string LOG_OldValue { get; set; }
        public string LOG_NewValue { get; set; }
        public DateTime LOG_Date { get; set; }
    }
}
