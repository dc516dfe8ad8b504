/*
 * Stores uploaded files on disk and records them in File rows, grouped into folders that are
 * FileType rows; one class handles both files and folders. Folder maps a folder id to its
 * directory. Files runs a filtered query and fills in each row's folder name before mapping. Done
 * writes a File log entry and wraps the data in a success response. Upload serves both the
 * replacing and the adding entry point and decides for each file whether to overwrite an existing
 * record or find a free name. Deletes remove both the database row and the data on disk.
 */
using AutoMapper;
using Dashboard.Backend.BLL.DTO.Dashboard.ViewModel;
using Dashboard.Backend.BLL.DTO.Request.File;
using Dashboard.Backend.BLL.DTO.Request.FileType;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.Helpers;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.BLL.Services;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.DTO.File;
using Dashboard.Backend.DAL.Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using static Dashboard.Backend.DAL.Enums.Enums;
using File = Dashboard.Backend.DAL.Entity.File;

namespace Dashboard.Backend.BLL.Managers
{
    /// <summary>
    /// Folders are file types (FLT_FILETYPE); a folder's files are stored under
    /// {BaseConfig:FilePath or wwwroot/uploads}/{folder id}/ and linked as
    /// {BaseConfig:UploadPath}/uploads/{folder id}/{name}, the site address Page/list also prefixes.
    /// </summary>
    public class FileManager : ServiceBase, IFileManager, IFileTypeManager
    {
        private readonly IMapper _mapper;
        private readonly ILogService _logService;
        /// <summary>
        /// The directory that holds one subdirectory per folder id.
        /// </summary>
        private readonly string _root;
        /// <summary>
        /// The link prefix, without a trailing slash. When it is not configured it is null, and
        /// links start with "/uploads" because interpolation writes null as empty.
        /// </summary>
        private readonly string _uploadUrl;

        public FileManager(IDbContextFactory<CmsDbContext> factory, IMapper mapper, ILogService logService, IConfiguration configuration, IWebHostEnvironment environment) : base(factory)
        {
            _mapper = mapper;
            _logService = logService;
            _root = configuration["BaseConfig:FilePath"] ?? Path.Combine(environment.ContentRootPath, "wwwroot", "uploads");
            _uploadUrl = configuration["BaseConfig:UploadPath"]?.TrimEnd('/');
        }

        /// <summary>
        /// Files without a folder live in directory 0: a null type id gives {_root}/0.
        /// </summary>
        string Folder(int? typeId) => Path.Combine(_root, (typeId ?? 0).ToString());

        /// <summary>
        /// Always reports success; callers return early on the failures they check.
        /// </summary>
        GenericResponse<object> Done(int userId, HttpRequest request, string table, string action, int? id, object oldValue, object data)
        {
            _logService.AddLog(userId.ToString(), table, action, id, true, LogType.File, GenericHelper.GetIPAddress(request), oldValue, data);
            return new() { success = true, data = data };
        }

        /// <summary>
        /// Loads the whole FileType table into a dictionary once per call, then sets TypeName on
        /// each file. A type id missing from the table leaves TypeName null. Files come newest
        /// first by id.
        /// </summary>
        List<FileDto> Files(Func<IQueryable<File>, IQueryable<File>> filter)
        {
            var types = Query<FileType>().ToDictionary(t => t.FLT_ID, t => t.FLT_Name);
            var files = Query<File>(q => filter(q).OrderByDescending(f => f.FL_ID));
            files.ForEach(f => f.TypeName = f.FL_TypeID != null ? types.GetValueOrDefault(f.FL_TypeID.Value) : null);
            return _mapper.Map<List<FileDto>>(files);
        }

        public GenericResponse<object> CreateFolder(FileTypeDto dto, int userId, HttpRequest request)
        {
            var folder = new FileType { FLT_Name = dto.Name };
            var result = Save(folder, EntityState.Added);
            if (!result.Success) return new() { message = result.Message };
            // The directory is created only after the row is saved, because its name is the new
            // FLT_ID.
            Directory.CreateDirectory(Folder(folder.FLT_ID));
            return Done(userId, request, "FLT_FILETYPE", "ADD", folder.FLT_ID, null, folder);
        }

        public GenericResponse<object> EditFolder(FileTypeDto dto, int userId, HttpRequest request)
        {
            var folder = Query<FileType>(q => q.Where(t => t.FLT_ID == dto.Id)).FirstOrDefault();
            if (folder == null) return new() { message = "Klasör bulunamadı" };
            // A copy of the old state for the log, taken before the name changes.
            var old = new FileType { FLT_ID = folder.FLT_ID, FLT_Name = folder.FLT_Name };
            folder.FLT_Name = dto.Name;
            Save(folder, EntityState.Modified);
            return Done(userId, request, "FLT_FILETYPE", "EDIT", folder.FLT_ID, old, folder);
        }

        /// <summary>Only an empty folder is deleted.</summary>
        public GenericResponse<object> DeleteFolder(int id, int userId, HttpRequest request)
        {
            var folder = Query<FileType>(q => q.Where(t => t.FLT_ID == id)).FirstOrDefault();
            if (folder == null) return new() { message = "Klasör bulunamadı" };
            // Any File row in the folder, active or not, blocks the delete.
            if (Query<File>(q => q.Where(f => f.FL_TypeID == id)).Any()) return new() { message = "Klasör boş olmadığı için silinemez" };
            Save(folder, EntityState.Deleted);
            // Deletes the directory recursively, so files on disk with no row are removed too.
            if (Directory.Exists(Folder(id))) Directory.Delete(Folder(id), true);
            return Done(userId, request, "FLT_FILETYPE", "DELETE", id, folder, null);
        }

        /// <summary>Replaces the content of the folder's file with the same name (its link stays), or adds it.</summary>
        public GenericResponse<object> SoftUpload(int userId, FileViewModel vm, HttpRequest request) => Upload(userId, vm, request, true);

        /// <summary>Adds every file, under a name not yet used in the folder.</summary>
        public GenericResponse<object> UploadFile(int userId, FileViewModel vm, HttpRequest request) => Upload(userId, vm, request, false);

        GenericResponse<object> Upload(int userId, FileViewModel vm, HttpRequest request, bool replace)
        {
            // A missing or empty file list fails before anything is written.
            if (vm.Files == null || vm.Files.Count == 0) return new() { message = "Dosya bulunamadı" };
            // TypeId 0 means no folder: rows get a null FL_TypeID and files go to directory 0.
            int? typeId = vm.TypeId == 0 ? null : vm.TypeId;
            Directory.CreateDirectory(Folder(typeId));
            var added = new List<int>();
            foreach (var upload in vm.Files)
            {
                // The extension is lowercased and kept apart, so the slug covers only the base
                // name.
                var extension = Path.GetExtension(upload.FileName).ToLowerInvariant();
                var slug = GenericHelper.GenerateSeoLink(Path.GetFileNameWithoutExtension(upload.FileName));
                // In replace mode, a row is matched by folder and stored name, meaning the file's
                // slug plus its lowercase extension.
                var existing = replace ? Query<File>(q => q.Where(f => f.FL_TypeID == typeId && f.FL_Slug == slug + extension)).FirstOrDefault() : null;
                var name = slug + extension;
                // Runs only when no row is being replaced. A taken name gets -1, -2, … appended
                // until the name is free on disk: with a.png and a-1.png present, the file is
                // stored as a-2.png. A replaced file keeps its name.
                for (var i = 1; existing == null && System.IO.File.Exists(Path.Combine(Folder(typeId), name)); i++) name = $"{slug}-{i}{extension}";
                // File.Create truncates an existing file, which is how replace mode swaps the
                // content in place.
                using (var stream = System.IO.File.Create(Path.Combine(Folder(typeId), name))) upload.CopyTo(stream);
                // When given, vm.Name becomes the title of every new file in the batch; otherwise
                // the uploaded file name is used. A replaced row keeps its title, slug and link.
                var file = existing ?? new File { FL_Name = vm.Name ?? upload.FileName, FL_Slug = name, FL_Link = $"{_uploadUrl}/uploads/{typeId ?? 0}/{name}", FL_TypeID = typeId, FL_Status = 1 };
                // New and replaced rows both get the current time.
                file.FL_Date = DateTime.Now;
                Save(file, existing == null ? EntityState.Added : EntityState.Modified);
                // FL_ID is read after the save, which fills it in for new rows.
                added.Add(file.FL_ID);
            }
            // The reply lists the saved rows with their folder names. The log records only the
            // first id.
            var files = Files(q => q.Where(f => added.Contains(f.FL_ID)));
            return Done(userId, request, "FL_FILE", replace ? "EDIT" : "ADD", added.FirstOrDefault(), null, files);
        }

        public GenericResponse<object> Delete(int userId, FileDeleteInput input, HttpRequest request)
        {
            // Ids that match no row are skipped. If nothing matches, the delete still logs and
            // reports success.
            var files = Query<File>(q => q.Where(f => input.Ids.Contains(f.FL_ID)));
            foreach (var file in files)
            {
                Save(file, EntityState.Deleted);
                // A null slug gives the folder path itself, and File.Exists returns false for a
                // directory, so nothing is removed from disk.
                var path = Path.Combine(Folder(file.FL_TypeID), file.FL_Slug ?? "");
                if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
            }
            // The old value is the mapped list of the deleted rows.
            return Done(userId, request, "FL_FILE", "DELETE", files.FirstOrDefault()?.FL_ID, _mapper.Map<List<FileDto>>(files), null);
        }

        /// <summary>Renames the file's title; its stored name and link stay.</summary>
        public GenericResponse<object> Rename(int userId, FileRenameInput input, HttpRequest request)
        {
            var file = Query<File>(q => q.Where(f => f.FL_ID == input.Id)).FirstOrDefault();
            if (file == null) return new() { message = "Dosya bulunamadı" };
            var old = _mapper.Map<FileDto>(file);
            file.FL_Name = input.Name;
            Save(file, EntityState.Modified);
            return Done(userId, request, "FL_FILE", "EDIT", file.FL_ID, old, _mapper.Map<FileDto>(file));
        }

        /// <summary>The folder's files; the root (0) also lists the folders.</summary>
        public GenericResponse<object> List(int userId, int id)
        {
            // 0 maps to null, so the root lists the files that have no folder.
            int? typeId = id == 0 ? null : id;
            // Folders exist only at the root; inside a folder the folder list is empty.
            var folders = id == 0 ? Query<FileType>(q => q.OrderBy(t => t.FLT_Name)) : new List<FileType>();
            // Maps the folders with the DAL FileTypeDto, not the request FileTypeDto used for
            // create and edit.
            return new() { success = true, data = new { folders = _mapper.Map<List<DAL.DTO.FileType.FileTypeDto>>(folders), files = Files(q => q.Where(f => f.FL_TypeID == typeId)) } };
        }

        /// <summary>Active files to pick on a page: the folder's, or every folder's for 0.</summary>
        public GenericResponse<object> ListForPage(int userId, int id) =>
            new() { success = true, data = Files(q => q.Where(f => f.FL_Status > 0 && (id == 0 || f.FL_TypeID == id))) };

        /// <summary>
        /// Matches titles containing key, not stored names, and includes inactive files. A null key
        /// matches every file that has a title.
        /// </summary>
        public GenericResponse<object> Search(int userId, string key) =>
            new() { success = true, data = Files(q => q.Where(f => f.FL_Name.Contains(key ?? ""))) };
    }
}
