/*
 * Copies a setting row into a model and turns a model or id into insert or delete script text
 * through SqlScript; a null SET_Status becomes 0.
 */
using Dashboard.Backend.BLL.DTO.Config;
using Dashboard.Backend.DAL.Entity;

namespace Entities.Dtos.PSetting
{
    public class SettingModel
    {
        public SettingModel() { }
        public SettingModel(Setting setting)
        {
            id = setting.SET_ID;
            status = setting.SET_Status ?? 0;
            this.setting = SqlScript.Scalars(setting);
        }
        public int id { get; set; }
        public int status { get; set; }
        public Setting setting { get; set; }

        public static string DeleteScriptFromSET_SETTING(int id) => SqlScript.Delete<Setting>(id);

        /// <summary>The row with the model's status (a withdrawal sends status 0).</summary>
        public static string InsertScriptFromSettingModel(SettingModel model, BaseConfig config)
        {
            // This writes onto the model's own row, so the caller's setting keeps this status; a
            // null setting throws here.
            model.setting.SET_Status = model.status;
            return SqlScript.Insert(model.setting);
        }
    }
}
