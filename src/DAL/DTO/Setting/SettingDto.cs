/*
 * Carries one setting row; Id is nullable here, unlike the SET_ID key.
 */
namespace Dashboard.Backend.DAL.DTO.Setting
{
    public class SettingDto
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public int? Status { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
