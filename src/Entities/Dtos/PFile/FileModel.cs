/*
 * Moves a file row between its entity and SQL script text. The constructor copies the entity into
 * the model, with null status and type id read as 0, and the static helpers turn a model or an id
 * into insert or delete scripts through SqlScript.
 */
using Dashboard.Backend.BLL.DTO.Config;
using File = Dashboard.Backend.DAL.Entity.File;

namespace Entities.Dtos.PFile
{
    public class FileModel
    {
        public FileModel() { }
        public FileModel(File file)
        {
            id = file.FL_ID;
            status = file.FL_Status ?? 0;
            typeModel = new FileTypeModel { id = file.FL_TypeID ?? 0, name = file.TypeName };
            this.file = SqlScript.Scalars(file);
        }
        public int id { get; set; }
        public int status { get; set; }
        public bool isPublishPackage { get; set; }
        public FileTypeModel typeModel { get; set; }
        public File file { get; set; }

        public static string DeleteScriptFromFL_FILE(int id) => SqlScript.Delete<File>(id);

        /// <summary>The row with the model's status (a withdrawal sends status 0).</summary>
        public static string InsertScriptFromFileModel(FileModel model, BaseConfig config, ProxyConfig proxy)
        {
            // This writes onto the model's own row object, so the caller's file keeps this status
            // afterwards; a null file throws here.
            model.file.FL_Status = model.status;
            return SqlScript.Insert(model.file);
        }
    }

    public class FileTypeModel
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
