/*
 * Registers AutoMapper conversions in both directions between data-layer entities and the DTOs
 * used above them. It covers menus, page types, pages, file types, files, component types,
 * settings, components, component properties and claims. Entity members carry prefixes while DTO
 * members use plain names, so each ForMember line pairs the two explicitly. Any member left out
 * falls back to AutoMapper's same-name matching, which the prefixes defeat. The maps exist only
 * after AutoMapper loads this profile into its configuration, and every IMapper built from that
 * configuration then uses them. Nested members such as SubMenus or PageSub are converted through
 * the map for their own element type, so those maps must stay registered too.
 */
using AutoMapper;
using Dashboard.Backend.BLL.DTO.Dashboard.Auth;
using Dashboard.Backend.DAL.Entity;
using Dashboard.Backend.DAL.Entity.Core;
using Dashboard.Backend.DAL.DTO.Menu;
using Dashboard.Backend.DAL.DTO.Page;
using Dashboard.Backend.DAL.DTO.File;
using Dashboard.Backend.DAL.DTO.FileType;
using Dashboard.Backend.DAL.DTO.PageType;
using Dashboard.Backend.DAL.DTO;
using Dashboard.Backend.DAL.DTO.Setting;
using Newtonsoft.Json;
using File = Dashboard.Backend.DAL.Entity.File;

namespace Dashboard.Backend.Infrastructure.Configs
{
    /// <summary>
    /// Deriving from Profile is what lets AutoMapper find and load these definitions. The class
    /// holds no fields of its own, and all of its work happens through the CreateMap calls in the
    /// constructor.
    /// </summary>
    public class MappingProfileConfiguration : Profile
    {
        /// <summary>
        /// Each CreateMap registers a map keyed by its source and destination types. That map is
        /// used wherever an object of that pair is converted, including when another map converts a
        /// nested member of that type.
        /// </summary>
        public MappingProfileConfiguration()
        {
            #region Menu Mapping

            // Turns a menu DTO from the layer above into the Menu entity. SubMenus is mapped from
            // the DTO's SubMenus, whose elements go through this same map again, so a DTO tree of
            // any depth becomes an entity tree. MNU_ParentID is copied from ParentId as given and
            // is not derived from where a child sits inside SubMenus. MenuClass is the one DTO
            // name that differs from its entity counterpart by more than the prefix.
            CreateMap<MenuDto, Menu>()
                .ForMember(dest => dest.MNU_ID, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.MNU_Title, opt => opt.MapFrom(src => src.Title))
                .ForMember(dest => dest.MNU_Url, opt => opt.MapFrom(src => src.Url))
                .ForMember(dest => dest.MNU_Icon, opt => opt.MapFrom(src => src.Icon))
                .ForMember(dest => dest.MNU_Image, opt => opt.MapFrom(src => src.Image))
                .ForMember(dest => dest.MNU_Order, opt => opt.MapFrom(src => src.Order))
                .ForMember(dest => dest.MNU_ParentID, opt => opt.MapFrom(src => src.ParentId))
                .ForMember(dest => dest.MNU_Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(dest => dest.MNU_Slug, opt => opt.MapFrom(src => src.Slug))
                .ForMember(dest => dest.MNU_Target, opt => opt.MapFrom(src => src.Target))
                .ForMember(dest => dest.MNU_Class, opt => opt.MapFrom(src => src.MenuClass))
                .ForMember(dest => dest.SubMenus, opt => opt.MapFrom(src => src.SubMenus))
                .ForMember(dest => dest.MNU_Description, opt => opt.MapFrom(src => src.Description));

            // Mirror of the previous map, used when menus are read back. Each prefixed Menu member
            // returns to its DTO name, and the SubMenus children are converted through this map in
            // turn, so a menu loaded with its children yields nested MenuDto objects. A member
            // added to Menu has to be listed in both maps, because its prefix keeps it from
            // matching by name.
            CreateMap<Menu, MenuDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.MNU_ID))
                .ForMember(dest => dest.Title, opt => opt.MapFrom(src => src.MNU_Title))
                .ForMember(dest => dest.Url, opt => opt.MapFrom(src => src.MNU_Url))
                .ForMember(dest => dest.Icon, opt => opt.MapFrom(src => src.MNU_Icon))
                .ForMember(dest => dest.Image, opt => opt.MapFrom(src => src.MNU_Image))
                .ForMember(dest => dest.Order, opt => opt.MapFrom(src => src.MNU_Order))
                .ForMember(dest => dest.ParentId, opt => opt.MapFrom(src => src.MNU_ParentID))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.MNU_Status))
                .ForMember(dest => dest.Slug, opt => opt.MapFrom(src => src.MNU_Slug))
                .ForMember(dest => dest.SubMenus, opt => opt.MapFrom(src => src.SubMenus))
                .ForMember(dest => dest.Target, opt => opt.MapFrom(src => src.MNU_Target))
                .ForMember(dest => dest.MenuClass, opt => opt.MapFrom(src => src.MNU_Class))
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.MNU_Description));

            #endregion

            #region PageType Mapping

            //PageTypeDto To PageType
            CreateMap<PageTypeDto, PageType>()
                 .ForMember(dest => dest.PGT_ID, opt => opt.MapFrom(src => src.Id))
                 .ForMember(dest => dest.PGT_Name, opt => opt.MapFrom(src => src.Name))
                 .ForMember(dest => dest.PGT_Components, opt => opt.MapFrom(src => src.Components))
                 .ForMember(dest => dest.PGT_Status, opt => opt.MapFrom(src => src.Status))
                 .ForMember(dest => dest.PGT_Slug, opt => opt.MapFrom(src => src.Slug))
                 .ForMember(dest => dest.PGT_HasSubPage, opt => opt.MapFrom(src => src.HasSubPage))
                 .ForMember(dest => dest.PGT_CssClass, opt => opt.MapFrom(src => src.CssClass)).ReverseMap();

            //PageType To PageTypeDto
            CreateMap<PageType, PageTypeDto>()
                 .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.PGT_ID))
                 .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.PGT_Name))
                 .ForMember(dest => dest.Components, opt => opt.MapFrom(src => src.PGT_Components))
                 .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.PGT_Status))
                 .ForMember(dest => dest.Slug, opt => opt.MapFrom(src => src.PGT_Slug))
                 .ForMember(dest => dest.HasSubPage, opt => opt.MapFrom(src => src.PGT_HasSubPage))
                 .ForMember(dest => dest.CssClass, opt => opt.MapFrom(src => src.PGT_CssClass)).ReverseMap();

            #endregion

            #region Page Mapping
            // ReverseMap here also builds a Page from a PageDto. The explicit PageDto to Page map
            // that follows sets the members used in that direction. OnlineDate and OfflineDate are
            // written day first ("dd.MM.yyyy"), the form Page/Add and Page/edit read.
            CreateMap<Page, PageDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.PAG_ID))
                .ForMember(dest => dest.Lang, opt => opt.MapFrom(src => src.PAG_Lang))
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.PAG_Metadescription))
                .ForMember(dest => dest.MetaTag, opt => opt.MapFrom(src => src.PAG_Metatag))
                .ForMember(dest => dest.MetaTitle, opt => opt.MapFrom(src => src.PAG_Metatitle))
                .ForMember(dest => dest.ExtraMetaTag, opt => opt.MapFrom(src => src.PAG_ExtraMetaTag))
                .ForMember(dest => dest.Order, opt => opt.MapFrom(src => src.PAG_Order))
                .ForMember(dest => dest.Slug, opt => opt.MapFrom(src => src.PAG_Slug))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.PAG_Status))
                .ForMember(dest => dest.Title, opt => opt.MapFrom(src => src.PAG_Title))
                .ForMember(dest => dest.CreateDate, opt => opt.MapFrom(src => src.PAG_CreateDate))
                .ForMember(dest => dest.ShowInSearch, opt => opt.MapFrom(src => src.PAG_ShowInSearch))
                .ForMember(dest => dest.CssClass, opt => opt.MapFrom(src => src.PAG_CssClass))
                .ForMember(dest => dest.ParentId, opt => opt.MapFrom(src => src.PAG_ParentID))
                .ForPath(destination => destination.OnlineDate, member => member.MapFrom(source => source.PAG_OnlineDate.HasValue ? source.PAG_OnlineDate.Value.ToString("dd.MM.yyyy") : null))
                .ForPath(destination => destination.OfflineDate, member => member.MapFrom(source => source.PAG_OfflineDate.HasValue ? source.PAG_OfflineDate.Value.ToString("dd.MM.yyyy") : null))
                .ForMember(dest => dest.Preview, opt => opt.MapFrom(src => src.Preview))
                .ForMember(dest => dest.HasSubPage, opt => opt.MapFrom(src => src.HasSubPage))
                .ForMember(dest => dest.TypeId, opt => opt.MapFrom(src => src.PAG_TypeID))
                .ForMember(dest => dest.TypeName, opt => opt.MapFrom(src => src.PAG_TypeName))
                .ForMember(dest => dest.PageSubDto, opt => opt.MapFrom(src => src.PageSub))
                .ForMember(dest => dest.ShowInSitemap, opt => opt.MapFrom(src => src.PAG_ShowInSitemap))
                .ForMember(dest => dest.RedirectUrl, opt => opt.MapFrom(src => src.PAG_RedirectUrl))
                .ForMember(dest => dest.PageListDto, opt => opt.MapFrom(src => src.PageSubList))
                .ForMember(dest => dest.PublishStatus, opt => opt.MapFrom(src => src.PAG_PublishStatus))
                .ReverseMap();

            // PageSubDto and PageListDto fill PageSub and PageSubList, and those need maps for
            // their element types.
            CreateMap<PageDto, Page>()
                .ForMember(dest => dest.PageSub, opt => opt.MapFrom(src => src.PageSubDto))
                .ForMember(dest => dest.PageSubList, opt => opt.MapFrom(src => src.PageListDto))
                .ForMember(dest => dest.PAG_TypeID, opt => opt.MapFrom(src => src.TypeId))
                .ForMember(dest => dest.PAG_TypeName, opt => opt.MapFrom(src => src.TypeName))
                .ForMember(dest => dest.PAG_ID, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.PAG_Lang, opt => opt.MapFrom(src => src.Lang))
                .ForMember(dest => dest.PAG_Metadescription, opt => opt.MapFrom(src => src.Description))
                .ForMember(dest => dest.PAG_Metatag, opt => opt.MapFrom(src => src.MetaTag))
                .ForMember(dest => dest.PAG_Metatitle, opt => opt.MapFrom(src => src.MetaTitle))
                .ForMember(dest => dest.PAG_Order, opt => opt.MapFrom(src => src.Order))
                .ForMember(dest => dest.PAG_Slug, opt => opt.MapFrom(src => src.Slug))
                .ForMember(dest => dest.PAG_Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(dest => dest.PAG_Title, opt => opt.MapFrom(src => src.Title))
                .ForMember(dest => dest.PAG_CreateDate, opt => opt.MapFrom(src => src.CreateDate))
                .ForMember(dest => dest.PAG_ShowInSearch, opt => opt.MapFrom(src => src.ShowInSearch))
                .ForMember(dest => dest.PAG_CssClass, opt => opt.MapFrom(src => src.CssClass))
                .ForMember(dest => dest.PAG_ExtraMetaTag, opt => opt.MapFrom(src => src.ExtraMetaTag))
                .ForMember(dest => dest.PAG_RedirectUrl, opt => opt.MapFrom(src => src.RedirectUrl))
                .ForMember(dest => dest.PAG_ShowInSitemap, opt => opt.MapFrom(src => src.ShowInSitemap))
				.ForMember(dest => dest.PAG_ParentID, opt => opt.MapFrom(src => src.ParentId))
				.ForPath(destination => destination.PAG_OnlineDate, member => member.MapFrom(source => source.OnlineDate))
				.ForPath(destination => destination.PAG_OfflineDate, member => member.MapFrom(source => source.OfflineDate))
				.ForMember(dest => dest.Preview, opt => opt.MapFrom(src => src.Preview))
				.ForMember(dest => dest.HasSubPage, opt => opt.MapFrom(src => src.HasSubPage))
                .ForMember(dest => dest.PAG_PublishStatus, opt => opt.MapFrom(src => src.PublishStatus));
			#endregion

			#region FileType Mapping

			// Pairs only the identifier and the name. Because the entity side carries the FLT_
			// prefix, any further member would need its own ForMember line here or it would stay
			// unset.
			CreateMap<FileTypeDto, FileType>()
                .ForMember(dest => dest.FLT_ID, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.FLT_Name, opt => opt.MapFrom(src => src.Name));

            // Reverse of the map above, turning a FileType entity into its DTO with the same two
            // pairings. Keep it in step with the other direction when members are added.
            CreateMap<FileType, FileTypeDto>()
                 .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.FLT_ID))
                 .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.FLT_Name));
            #endregion

            #region File Mapping

            // File resolves to the entity type through the alias in the usings, not to
            // System.IO.File. TypeName keeps the same name on both sides, since the entity member
            // has no prefix. FL_TypeID receives the DTO's TypeId unchanged, and nothing here
            // checks it against the FileType records.
            CreateMap<FileDto, File>()
                .ForMember(dest => dest.FL_ID, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.FL_Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.FL_Slug, opt => opt.MapFrom(src => src.Slug))
                .ForMember(dest => dest.FL_Link, opt => opt.MapFrom(src => src.Link))
                .ForMember(dest => dest.FL_TypeID, opt => opt.MapFrom(src => src.TypeId))
                .ForMember(dest => dest.FL_Date, opt => opt.MapFrom(src => src.Date))
                .ForMember(dest => dest.FL_Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(dest => dest.TypeName, opt => opt.MapFrom(src => src.TypeName));

            // Date is copied through MapFrom with no format string, unlike the page dates, which
            // are turned into day-first text. TypeName is again copied without a prefix, so a file
            // DTO carries both the type identifier and the type name exactly as the entity holds
            // them.
            CreateMap<File, FileDto>()
               .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.FL_ID))
               .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.FL_Name))
               .ForMember(dest => dest.Slug, opt => opt.MapFrom(src => src.FL_Slug))
               .ForMember(dest => dest.Link, opt => opt.MapFrom(src => src.FL_Link))
               .ForMember(dest => dest.TypeId, opt => opt.MapFrom(src => src.FL_TypeID))
               .ForMember(dest => dest.Date, opt => opt.MapFrom(src => src.FL_Date))
               .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.FL_Status))
               .ForMember(dest => dest.TypeName, opt => opt.MapFrom(src => src.TypeName));
            #endregion

            #region ComponentType Mapping

            // Reads a component type into its DTO by pairing the four CMT_-prefixed members with
            // Id, Name, Slug and Status. Any other member is left to name matching.
            CreateMap<ComponentType, ComponentTypeDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.CMT_ID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.CMT_Name))
                .ForMember(dest => dest.Slug, opt => opt.MapFrom(src => src.CMT_Slug))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.CMT_Status));
            
            // Builds a ComponentType entity from its DTO with the same four pairings reversed.
            // CMT_ID takes the DTO Id as given, so an update keeps its identifier only if the
            // caller supplies it.
            CreateMap<ComponentTypeDto, ComponentType>()
                .ForMember(dest => dest.CMT_ID, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.CMT_Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.CMT_Slug, opt => opt.MapFrom(src => src.Slug))
                .ForMember(dest => dest.CMT_Status, opt => opt.MapFrom(src => src.Status));
            #endregion

            #region Setting Mapping

            // Reads a setting into its DTO. SET_ParentID becomes ParentId, and SET_Value is passed
            // through as is, with no JSON handling, unlike component properties below.
            CreateMap<Setting, SettingDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SET_ID))
                .ForMember(dest => dest.ParentId, opt => opt.MapFrom(src => src.SET_ParentID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SET_Name))
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => src.SET_Type))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.SET_Status))
                .ForMember(dest => dest.Value, opt => opt.MapFrom(src => src.SET_Value));

            // Builds a Setting entity from its DTO by reversing the six pairings of the map above.
            // Value goes into SET_Value unchanged, so whatever text or form the caller sends is
            // what gets stored.
            CreateMap<SettingDto, Setting>()
                .ForMember(dest => dest.SET_ID, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.SET_ParentID, opt => opt.MapFrom(src => src.ParentId))
                .ForMember(dest => dest.SET_Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.SET_Type, opt => opt.MapFrom(src => src.Type))
                .ForMember(dest => dest.SET_Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(dest => dest.SET_Value, opt => opt.MapFrom(src => src.Value));
            #endregion

            #region Component Mapping

            // Reads a component row into its DTO. COM_TypeID, COM_ParentID and COM_Order become
            // TypeId, ParentId and Order, while TypeName, which has no prefix on the entity, is
            // copied under the same name.
            CreateMap<Component, ComponentDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.COM_ID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.COM_Name))
                .ForMember(dest => dest.TypeId, opt => opt.MapFrom(src => src.COM_TypeID))
                .ForMember(dest => dest.TypeName, opt => opt.MapFrom(src => src.TypeName))
                .ForMember(dest => dest.CreateDate, opt => opt.MapFrom(src => src.COM_CreateDate))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.COM_Status))
                .ForMember(dest => dest.ShowInList, opt => opt.MapFrom(src => src.COM_ShowInList))
                .ForMember(dest => dest.ParentId, opt => opt.MapFrom(src => src.COM_ParentID))
                .ForMember(dest => dest.Slug, opt => opt.MapFrom(src => src.COM_Slug))
                .ForMember(dest => dest.Properties, opt => opt.MapFrom(src => JsonConvert.SerializeObject(src.Properties)))
                .ForMember(dest => dest.Properties, opt => opt.MapFrom(src => src.properties))
                .ForMember(dest => dest.Order, opt => opt.MapFrom(src => src.COM_Order));

            // Writing a component fills two entity members from the same DTO Properties.
            // COM_Properties receives it as JSON text produced by Newtonsoft's
            // JsonConvert.SerializeObject, and properties receives the value itself, which
            // AutoMapper then converts. A null Properties is serialized as the four-character text
            // null rather than left empty, so COM_Properties is set even when the DTO has no
            // properties.
            CreateMap<ComponentDto, Component>()
                .ForMember(dest => dest.COM_ID, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.COM_Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.COM_TypeID, opt => opt.MapFrom(src => src.TypeId))
                .ForMember(dest => dest.TypeName, opt => opt.MapFrom(src => src.TypeName))
                .ForMember(dest => dest.COM_CreateDate, opt => opt.MapFrom(src => src.CreateDate))
                .ForMember(dest => dest.COM_Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(dest => dest.COM_ShowInList, opt => opt.MapFrom(src => src.ShowInList))
                .ForMember(dest => dest.COM_ParentID, opt => opt.MapFrom(src => src.ParentId))
                .ForMember(dest => dest.COM_Slug, opt => opt.MapFrom(src => src.Slug))
                .ForMember(dest => dest.COM_Properties, opt => opt.MapFrom(src => JsonConvert.SerializeObject(src.Properties)))
                .ForMember(dest => dest.properties, opt => opt.MapFrom(src => src.Properties))
                .ForMember(dest => dest.COM_Order, opt => opt.MapFrom(src => src.Order));

            // No ForMember lines are given, so members are paired only by AutoMapper's same-name
            // matching. A member renamed on either type would simply be left unset. ReverseMap
            // adds the PropertyModel to PropertiesDto direction using the same matching.
            CreateMap<PropertiesDto, PropertyModel>().ReverseMap();
            #endregion

            #region Dashboard - Auth
            // Claims use one CreateMap with ReverseMap. The OC_-prefixed members are paired for
            // ClaimDto output, and ReverseMap derives the opposite pairings from these simple
            // MapFrom expressions, so a ClaimDto can also be turned back into an OperationClaim.
            CreateMap<OperationClaim, ClaimDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.OC_ID))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.OC_Status))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.OC_Name))
                .ReverseMap();
            #endregion
        }
    }
    
}
