/*
 * Exposes authorized HTTP endpoints for managing form records and reading their submitted field
 * values. Create, update and delete each resolve the caller from the request token, act through
 * the form service and write an audit entry holding the caller, client IP and before/after values.
 * The list, total-count and export endpoints load all forms, filter by type and sometimes by date,
 * then load each form's data rows through the form data service and pivot them into a table whose
 * columns are the uppercased, de-duplicated field names. List can instead forward to a production
 * service, Data calls a URL from appsettings.json, and downloadAll zips files under a configured
 * base folder. Every endpoint catches all exceptions, logs them and returns a generic message
 * rather than throwing.
 */
using Dashboard.Backend.BLL.DTO.Dashboard.ViewModel;
using Dashboard.Backend.BLL.DTO.Response;
using Dashboard.Backend.BLL.DTO.Response.Form;
using Dashboard.Backend.BLL.DTO.Response.Site;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL.Entity;
using Ionic.Zip;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Dashboard.Backend.Controllers
{
    /// <summary>
    /// Routes resolve under the controller name, for example Form/delete.
    /// </summary>
    [Route("[controller]/")]
    [ApiController]
    public class FormController : ControllerBase
    {
        private readonly IFormService _formService;
        private readonly IFormDataService _formDataService;
        private readonly ILogService _logService;

        private readonly IAuthManager _authManager;
        /// <summary>
        /// Used only to read the client's remote IP for audit entries.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Used only by List when isPreprod is set, to fetch the same list from another server.
        /// </summary>
        private readonly IProdService _prodService;
        /// <summary>
        /// Read only by DownloadAll for the base folder of contact form files; Data builds its own
        /// configuration instead.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly ILogger<FormController> _logger;

        public FormController(
            IFormService formService, 
            IFormDataService formDataService,
            ILogService logService, 
            IAuthManager authManager,
            IHttpContextAccessor httpContextAccessor, 
            IConfiguration configuration,
            IProdService prodService,
            ILogger<FormController> logger)
        {
            _formService = formService;
            _formDataService = formDataService;
            _logService = logService;
            _authManager = authManager;
            _httpContextAccessor = httpContextAccessor;
            _configuration = configuration;
            _prodService = prodService;
            _logger = logger;
        }


        /// <summary>
        /// Deletes the form with vm.Form's FRM_ID. The record is read before deleting so the audit
        /// entry can hold it as the old value; on success the log stores that and no new value, on
        /// failure it stores the service message instead. A token that yields no user returns
        /// success false with a user-not-found message, and nothing is deleted or logged.
        /// </summary>
        [Authorize]
        [HttpPost("delete")]
        public async Task<GenericResponse<bool>> Delete(FormViewModel vm)
        {
            GenericResponse<bool> response = new();
            try
            {
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                // Null when there is no current context or no remote address; stored with each
                // audit entry as it is.
                var userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                var oldValue = _formService.GetById(vm.Form.FRM_ID);
                var result = await _formService.Delete(vm.Form.FRM_ID);
                if (result.Success)
                {
                    _logService.AddLog(currentUser.data.ToString(), "FRM_FORM", "DELETE", vm.Form.FRM_ID, true, DAL.Enums.Enums.LogType.Forms, userIp, oldValue.Data, null);
                    response.success = true;
                    response.data = true;
                    return response;
                }
                _logService.AddLog(currentUser.data.ToString(), "FRM_FORM", "DELETE", vm.Form.FRM_ID, false, DAL.Enums.Enums.LogType.Forms, userIp, new { result.Message }, null);

                response.message = result.Message;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/Delete");
                response.message = "Bir hata oluştu";
            }
            return response;
        }

        /// <summary>
        /// Replaces the stored form with vm.Form. The audit entry records the record read just
        /// before the update and the submitted form, giving a before/after pair; on failure the
        /// service message takes the old value's place while the submitted form stays as the new
        /// value.
        /// </summary>
        [Authorize]
        [HttpPost("update")]
        public async Task<GenericResponse<bool>> Update(FormViewModel vm)
        {
            GenericResponse<bool> response = new();
            try
            {
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }

                var userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                var oldValue = _formService.GetById(vm.Form.FRM_ID);
                var result = await _formService.Update(vm.Form);
                if (result.Success)
                {
                    _logService.AddLog(currentUser.data.ToString(), "FRM_FORM", "EDIT", vm.Form.FRM_ID, true, DAL.Enums.Enums.LogType.Forms, userIp, oldValue.Data, vm.Form);
                    response.success = true;
                    response.data = true;
                    return response;
                }
                _logService.AddLog(currentUser.data.ToString(), "FRM_FORM", "EDIT", vm.Form.FRM_ID, false, DAL.Enums.Enums.LogType.Forms, userIp, new { result.Message }, vm.Form);

                response.message = result.Message;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/Update");
                response.message = "Bir hata oluştu";
            }
            return response;
        }

        /// <summary>
        /// Adds vm.Form and logs it as the new value with no old value. The success log takes its
        /// ID from the service result, where the new record's ID is available; the failure log has
        /// only the submitted form's FRM_ID to use.
        /// </summary>
        [Authorize]
        [HttpPost("create")]
        public async Task<GenericResponse<bool>> Create(FormViewModel vm)
        {
            GenericResponse<bool> response = new();
            try
            {
                var currentUser = await _authManager.GetUserIdFromTokenAsync(Request);
                if (!currentUser.success)
                {
                    response.message = "Kullanıcı bulunamadı";
                    return response;
                }
                var userIp = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
                var result = await _formService.Add(vm.Form);
                if (result.Success)
                {
                    _logService.AddLog(currentUser.data.ToString(), "FRM_FORM", "ADD", result.Data.FRM_ID, true, DAL.Enums.Enums.LogType.Forms, userIp, null, vm.Form);
                    response.success = true;
                    response.data = true;
                    return response;
                }
                _logService.AddLog(currentUser.data.ToString(), "FRM_FORM", "ADD", vm.Form.FRM_ID, false, DAL.Enums.Enums.LogType.Forms, userIp, new { result.Message }, vm.Form);

                response.message = result.Message;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/Create");
                response.message = "Bir hata oluştu";
            }
            return response;
        }


        /// <summary>
        /// Returns every form the service gives, with no type filter; a service failure passes its
        /// message through with success false.
        /// </summary>
        [Authorize]
        [HttpGet("getall")]
        public GenericResponse<List<Form>> GetList()
        {
            GenericResponse<List<Form>> response = new();
            try
            {
                var result = _formService.GetList();
                if (result.Success)
                {
                    response.success = true;
                    response.data = result.Data;
                }
                else
                {
                    response.message = result.Message;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/GetList");
                response.message = "Bir hata oluştu";
            }
            return response;
        }
        
        /// <summary>
        /// Proxies a form list from another service whose base URL is read from appsettings.json,
        /// which is loaded fresh on each call rather than taken from the injected configuration.
        /// </summary>
        [Authorize]
        [HttpGet("data")]
        public GenericResponse<FormResponseDto<FormData>> Data(SearchOptions so)
        {
            GenericResponse<FormResponseDto<FormData>> response = new();
            try
            {
                var builder = new ConfigurationBuilder().AddJsonFile("appsettings.json");
                var config = builder.Build();
                // The URL is the key named AppSettings inside the AppSettings section.
                var appSettings = config.GetSection("AppSettings")["AppSettings"];
                SearchObjectDto so_obj = new SearchObjectDto();
                // Only a search value longer than two characters is parsed as JSON, so an empty
                // string or a bare pair of braces keeps the default search object; invalid JSON
                // throws into the catch.
                if (so.SearchValue != null && so.SearchValue.Length > 2)
                {
                    so_obj = JsonSerializer.Deserialize<SearchObjectDto>(so.SearchValue);
                }
                FormResponseDto<FormData> responseDto = new FormResponseDto<FormData>();
                WebClient wc = new WebClient();
                wc.Encoding = Encoding.UTF8;
                var url = appSettings;
                // DownloadString throws on a non-success HTTP status, which lands in the catch and
                // yields the generic error.
                string data = wc.DownloadString($"{url}/api/form/list?typeid={so.TypeId}&search={so_obj}");
                // An empty reply keeps the empty DTO created above, so the call still reports
                // success.
                if (!string.IsNullOrEmpty(data))
                {
                    responseDto = JsonSerializer.Deserialize<FormResponseDto<FormData>>(data);

                }
                // The requested URL is appended to the DTO's message whether or not data came
                // back.
                responseDto.Message += $"{url}/api/form/list?typeid={so.TypeId}&search={so_obj}";

                response.success = true;
                response.data = responseDto;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/Data");
                response.message = "Bir hata oluştu";
            }
            return response;
        }


        /// <summary>
        /// Passes the service result through, with its message on failure.
        /// </summary>
        [Authorize]
        [HttpGet("getbyid")]
        public GenericResponse<Form> GetById(int id)
        {
            GenericResponse<Form> response = new();
            try
            {
                var result = _formService.GetById(id);
                if (result.Success)
                {
                    response.success = true;
                    response.data = result.Data;
                }
                else
                {
                    response.message = result.Message;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/GetById");
                response.message = "Bir hata oluştu";
            }
            return response;
        }
        

        /// <summary>
        /// Builds a pivot table of one form type's submissions within a date range. Each form's
        /// data rows become one or more table rows keyed by uppercased field name; with
        /// onlyContainsFile, only rows carrying a non-empty file value are kept. File values found
        /// are counted and collected alongside, and TotalCount is the number of submissions, not of
        /// table rows.
        /// </summary>
        [Authorize]
        [HttpGet("list")]
        public GenericResponse<FormResponseDto<FormDataDto>> List(int typeId, bool isPreprod = false,
            string startDate = "", string endDate = "", bool onlyContainsFile = false)
        {
            GenericResponse<FormResponseDto<FormDataDto>> response = new();
            FormResponseDto<FormDataDto> data = new FormResponseDto<FormDataDto>();
            try
            {
                if (isPreprod)
                {
                    // Forwards type and dates with isPreprod=false; onlyContainsFile is not sent.
                    var responseJson = _prodService.HttpGetClient($"/form/list?typeId={typeId}&isPreprod=false&startDate={startDate}&endDate={endDate}&", "", "", "");
                    if (!string.IsNullOrEmpty(responseJson))
                    {
                        // Web defaults match property names case-insensitively, in camelCase.
                        data = JsonSerializer.Deserialize<FormResponseDto<FormDataDto>>(responseJson, new JsonSerializerOptions(JsonSerializerDefaults.Web));
                        response.success = true;
                        response.data = data;
                        return response;
                    }
                    // An empty reply from the production service returns success false.
                    response.message = "Prod serverden veri alınamadı.";
                    return response;
                }


                // Starts empty so the local path returns an empty list, not null, when nothing
                // matches.
                data.Datas = new List<FormDataDto>();

                // All forms are loaded and filtered in memory.
                var list = _formService.GetList().Data;
                //sonraki güncelleme tarihi, şuanki tarih
                var todayDate = DateTime.Now;
                //geçmiş son güncelleme tarihi, bir önceki günün tarihi
                var yesterday = DateTime.Now.AddDays(-1);
                // An empty or unparseable start falls back to a fixed early bound and an
                // unparseable end to a far-future one, so with no dates given the range is
                // effectively open. The strings are non-empty afterwards, so the block below
                // always runs and reparses them.
                if (!DateTime.TryParse(startDate, out var parsedStartDate))
                {
                    startDate = new DateTime(2023, 1, 1, 23, 59, 59).ToString();
                }
                if (!DateTime.TryParse(endDate, out var parsedEndDate))
                {
                    endDate = new DateTime(2053, 12, 31, 23, 59, 59).ToString();
                }


                // Eğer startDate ve endDate boş değilse, DateTime'a dönüştür
                if (!string.IsNullOrEmpty(startDate) && !string.IsNullOrEmpty(endDate))
                {
                    //bir şekilde parse edilemediği zaman bugünün tarihi üzerinden filtreleme gerçekleşir.
                    try
                    {
                        //sonraki güncelleme tarihi, şuanki tarih
                        todayDate = DateTime.Parse(endDate);
                    }
                    catch { }
                    // A parse failure leaves yesterday at one day before now, the value set above.
                    try
                    {
                        //geçmiş son güncelleme tarihi, bir önceki günün tarihi
                        yesterday = DateTime.Parse(startDate);
                    }
                    catch { }
                }
                // The end bound is stretched to the last second of its day, so an end date given
                // without a time still includes that whole day; the start keeps whatever time it
                // parsed with.
                todayDate = new DateTime(todayDate.Year, todayDate.Month, todayDate.Day, 23, 59, 59);
                // Inclusive range on both ends, newest first.
                var forms = list.Where(t => t.FRM_Type == typeId && t.FRM_Date >= yesterday && t.FRM_Date <= todayDate).OrderByDescending(t => t.FRM_Date).ToList();


                
                // Each field name is kept once, uppercased, in first-seen order across the
                // newest-first forms; this list fixes the column order of every row.
                var keys = new List<string>();
                foreach (var item in forms)
                {
                    // One data query per form; the rows are stored on the form, where the row
                    // building below reads them.
                    item.FormDatas = _formDataService.GetList(x => x.FDT_FormID == item.FRM_ID).Data;
                    foreach (var formData in item.FormDatas)
                    {
                        if (keys.Contains(formData.FDT_Name.ToUpper()))
                        {
                            continue;
                        }
                        keys.Add(formData.FDT_Name.ToUpper());
                    }
                }

                // Header columns exist only when some field was found: ID, then the keys, then the
                // record date column.
                if (keys.Any())
                {
                    data.Fields.Add("ID");
                    data.Fields.AddRange(keys);
                    data.Fields.Add("KAYIT TARİHİ");
                }
                // TotalCount burada atanıyor
                data.TotalCount = forms.Count;
                data.Status = true;
                data.Message = "";

                foreach (var item in forms)
                {                    
                    // Number of output rows for a submission equals the largest repeat count of
                    // any field name, so a form with two FILE values and one NAME value yields two
                    // rows; a submission with no data rows yields none.
                    int maxCount = item.FormDatas.GroupBy(x => x.FDT_Name.ToUpper())
                        .Select(g => g.Count()).DefaultIfEmpty().Max();

                    // Row i takes the i-th value of each field, and a field with fewer values
                    // gives an empty string from then on. For example FILE values a,b and NAME
                    // value x give rows (NAME x, FILE a) and (NAME empty, FILE b).
                    for (int i = 0; i < maxCount; i++)
                    {
                        var formDto = new FormDataDto();
                        formDto.Data.Add(new FormDataItem { name = "ID", value = item.FRM_ID.ToString() });

                        bool containsData = false;
                        foreach (var key in keys)
                        {
                            // Values keep the order the data service returned, which decides which
                            // value lands on which row.
                            var values = item.FormDatas.Where(t => t.FDT_Name.ToUpper() == key).Select(x => x.FDT_Value).ToList();

                            // İlgili key "file" içeriyorsa ve dosya mevcut ise
                            if (string.Equals(key, "file", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(key, "fıle", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(key, "FILE", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(key, "FİLE", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(key.ToLower(), "file", StringComparison.OrdinalIgnoreCase)
                                )
                            {
                                // Only the file column counts: when this row has a non-empty file
                                // value, the row is marked as holding data and the value is
                                // counted and collected. The key was uppercased with the current
                                // culture, which is why the check above also accepts the dotted
                                // and dotless capital spellings.
                                if (i < values.Count) // i'nin values içindeki geçerli bir indekse sahip olduğundan emin ol
                                {
                                    if (!string.IsNullOrEmpty(values[i]))
                                    {

                                        containsData = true;
                                        data.ContainsFileCount++;
                                        data.ContainsFileDatas.Add(values[i]);
                                    }
                                }
                            }
                            // Recomputed on every key, so the value from the last key of the last
                            // row stands: submissions minus file values counted, e.g. 5
                            // submissions with 2 file values give 3.
                            data.NotContainsFileCount = data.TotalCount - data.ContainsFileCount;


                            // "onlyContainsFile" parametresine göre, "file" değeri boşsa atla
                            bool shouldSkip = ShouldSkipFile(key, values, onlyContainsFile);
                            // A skipped key leaves the row without that column rather than with an
                            // empty cell, so such rows have fewer items than Fields.
                            if (!shouldSkip)
                            {
                                formDto.Data.Add(new FormDataItem { name = key, value = i < values.Count ? values[i] : string.Empty });
                            }
                        }

                        // With onlyContainsFile, a row without a non-empty file value is dropped
                        // entirely; otherwise every row is kept.
                        if (containsData || !onlyContainsFile)
                        {
                            // ToShortDateString uses the current culture's date format.
                            formDto.Data.Add(new FormDataItem { name = "KAYIT TARİHİ", value = item.FRM_Date.ToShortDateString() });
                            data.Datas.Add(formDto);
                        }
                    }

                }

                data.Status = true;
                response.success = true;
                response.data = data;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/List");
                response.message = "Bir hata oluştu";
            }
            return response;
        }
        
        /// <summary>
        /// Same pivot and file counting as List, over every form of the type with no date range, no
        /// forwarding and no skipping, so every row and column is returned.
        /// </summary>
        [Authorize]
        [HttpGet("GetTotalCounts")]
        public GenericResponse<FormResponseDto<FormDataDto>> GetTotalCounts(int typeId)
        {
            GenericResponse<FormResponseDto<FormDataDto>> response = new();
            FormResponseDto<FormDataDto> data = new FormResponseDto<FormDataDto>();
            data.Datas = new List<FormDataDto>();
            try
            {
                var list = _formService.GetList().Data;             
                var forms = list.Where(t => t.FRM_Type == typeId).OrderByDescending(t => t.FRM_Date).ToList();

                var keys = new List<string>();
                foreach (var item in forms)
                {
                    item.FormDatas = _formDataService.GetList(x => x.FDT_FormID == item.FRM_ID).Data;
                    foreach (var formData in item.FormDatas)
                    {
                        if (keys.Contains(formData.FDT_Name.ToUpper()))
                        {
                            continue;
                        }
                        keys.Add(formData.FDT_Name.ToUpper());
                    }
                }

                if (keys.Any())
                {
                    data.Fields.Add("ID");
                    data.Fields.AddRange(keys);
                    data.Fields.Add("KAYIT TARİHİ");
                }
                // TotalCount burada atanıyor
                data.TotalCount = forms.Count;
                data.Status = true;
                data.Message = "";

                foreach (var item in forms)
                {
                    int maxCount = item.FormDatas.GroupBy(x => x.FDT_Name.ToUpper())
                        .Select(g => g.Count()).DefaultIfEmpty().Max();

                    for (int i = 0; i < maxCount; i++)
                    {
                        var formDto = new FormDataDto();
                        formDto.Data.Add(new FormDataItem { name = "ID", value = item.FRM_ID.ToString() });

                        bool containsData = false;
                        foreach (var key in keys)
                        {
                            var values = item.FormDatas.Where(t => t.FDT_Name.ToUpper() == key).Select(x => x.FDT_Value).ToList();

                            // İlgili key "file" içeriyorsa ve dosya mevcut ise
                            if (string.Equals(key, "file", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(key, "fıle", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(key, "FILE", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(key, "FİLE", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(key.ToLower(), "file", StringComparison.OrdinalIgnoreCase)
                                )
                            {
                                if (i < values.Count) // i'nin values içindeki geçerli bir indekse sahip olduğundan emin ol
                                {
                                    if (!string.IsNullOrEmpty(values[i]))
                                    {

                                        containsData = true;
                                        data.ContainsFileCount++;
                                        data.ContainsFileDatas.Add(values[i]);
                                    }
                                }
                            }


                            // As in List, only the last assignment counts.
                            data.NotContainsFileCount = data.TotalCount - data.ContainsFileCount;

                            formDto.Data.Add(new FormDataItem { name = key, value = i < values.Count ? values[i] : string.Empty });
                        }

                        formDto.Data.Add(new FormDataItem { name = "KAYIT TARİHİ", value = item.FRM_Date.ToShortDateString() });
                        data.Datas.Add(formDto);

                    }
                }

                data.Status = true;
                response.success = true;
                response.data = data;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/GetTotalCounts");
                response.message = "Bir hata oluştu";
            }
            return response;
        }


        /// <summary>
        /// Returns one form type's submissions as a CSV attachment. Unlike List, the date filter
        /// applies only when at least one date is given; with none, every form of the type is
        /// exported, ordered by ID descending. A blank or unparseable date keeps its default of now
        /// or one day before now, so giving only a start date ends the range today.
        /// </summary>
        [Authorize]
        [HttpGet("export")]
        public ActionResult Export(int typeid, string startDate = "", string endDate = "")
        {
            try
            {
            

                var forms = _formService.GetList().Data.Where(t => t.FRM_Type == typeid).OrderByDescending(t => t.FRM_ID).ToList();

                var todayDate = DateTime.Now;
                //geçmiş son güncelleme tarihi, bir önceki günün tarihi
                var yesterday = DateTime.Now.AddDays(-1);

                // Eğer startDate veya endDate boş değilse, DateTime'a dönüştür
                if (!string.IsNullOrEmpty(startDate) || !string.IsNullOrEmpty(endDate))
                {

                    //bir şekilde parse edilemediği zaman bugünün tarihi üzerinden filtreleme gerçekleşir.
                    try
                    {
                        //sonraki güncelleme tarihi, şuanki tarih
                        todayDate = DateTime.Parse(endDate);
                    }
                    catch { }
                    try
                    {
                        //geçmiş son güncelleme tarihi, bir önceki günün tarihi
                        yesterday = DateTime.Parse(startDate);
                    }
                    catch { }
                }
                // Stretched to the end of its day even when no filter follows and the value goes
                // unused.
                todayDate = new DateTime(todayDate.Year, todayDate.Month, todayDate.Day, 23, 59, 59); ;
                if (!string.IsNullOrEmpty(startDate) || !string.IsNullOrEmpty(endDate))
                {
                    // Filtered results are re-sorted by date, newest first.
                    forms = forms.Where(t => t.FRM_Type == typeid && t.FRM_Date >= yesterday && t.FRM_Date <= todayDate).OrderByDescending(t => t.FRM_Date).ToList();
                }

                // Also loads each form's data rows and stores them on the forms.
                var responseString = ObjectToCsvData(forms);

                var fileName = "Form.csv";
                var cd = new ContentDisposition
                {
                    FileName = fileName,
                    Inline = false
                };

                // The attachment name comes from this header, since File is called without a
                // download name.
                Response.Headers.Add("Content-Disposition", cd.ToString());

                // GetBytes writes no byte order mark; on .NET Core, Encoding.Default is UTF-8.
                return File(Encoding.Default.GetBytes(responseString.ToString()), "text/csv");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/Export");
                return BadRequest("Bir hata oluştu");
            }
        }

        /// <summary>
        /// Zips the requested files found under the configured base folder and streams the archive
        /// back. Each path is the base path with the requested string appended directly, so a
        /// request must carry any separator itself. Paths that resolve outside the base folder or
        /// don't exist are skipped silently, so an empty archive is possible; a null Files list
        /// throws and returns BadRequest.
        /// </summary>
        [Authorize]
        [HttpPost("downloadAll")]
        public async Task<IActionResult> DownloadAll([FromBody] DownloadFileRequest request)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                // Timestamped name, used both as the download name and as the folder inside the
                // archive.
                var fileName = string.Format("ALL_{0}.zip", DateTime.Now.ToString("yyyy-MMM-dd-HHmmss"));
                using (ZipFile zip = new ZipFile())
                {
                    // Entry names use the archive's alternate encoding only when the default one
                    // cannot represent them.
                    zip.AlternateEncodingUsage = ZipOption.AsNecessary;

                    string basePath = _configuration.GetSection("BaseConfig:ContactFormFilesPath").Value;
                    foreach (var item in request.Files)
                    {
                        string filePath = basePath + item;
                        if (IsInsideFolder(basePath, filePath) && System.IO.File.Exists(filePath))
                        {
                            // AddFile's second argument is the directory inside the archive, so
                            // every file lands in a folder named after the zip.
                            zip.AddFile(filePath, fileName);
                        }
                    }
                    zip.Save(ms);
                }
                // Save leaves the stream at its end, so it must be rewound or the response body is
                // empty; it isn't disposed here because the returned file result owns it and
                // disposes it after writing.
                ms.Position = 0;
                return File(ms, "application/zip", fileName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in Form/DownloadAll");
                return BadRequest("Bir hata oluştu");
            }
        }

        /// <summary>
        /// Request body for downloadAll: paths relative to the base folder, appended to it as
        /// given.
        /// </summary>
        public class DownloadFileRequest
        {
            public List<string> Files { get; set; }
        }


        #region helper methods

        /// <summary>
        /// Renders forms as semicolon-separated text: a header of ID, the uppercased field names in
        /// first-seen order and DATE, then one line per form. Unlike List, only the first value of
        /// each field is written, so later repeats of a field are not output. Every line ends with
        /// a trailing separator and a bare newline; with no field data, no header is written but
        /// form lines still are.
        /// </summary>
        private string ObjectToCsvData(List<Form> list)
        {
            StringBuilder builder = new StringBuilder();
            var keys = new List<string>();
            foreach (var item in list)
            {
                // The rows stored on each form here are read by the line loop below.
                item.FormDatas = _formDataService.GetList(x => x.FDT_FormID == item.FRM_ID).Data;
                foreach (var formData in item.FormDatas)
                {
                    if (keys.Contains(formData.FDT_Name.ToUpper()))
                    {
                        continue;
                    }
                    keys.Add(formData.FDT_Name.ToUpper());
                }
            }

            if (keys.Any())
            {
                builder.Append($"ID;");
                foreach (var item in keys)
                {
                    builder.Append($"{CsvField(item)};");
                }
                builder.Append("DATE;");
                builder.Append("\n");
            }
            foreach (var item in list)
            {
                // ID and date are written without quoting.
                builder.Append(item.FRM_ID.ToString() + ";");
                foreach (var data in keys)
                {
                    // A missing field gives null, which CsvField passes through and concatenation
                    // turns into an empty cell.
                    builder.Append(CsvField(item.FormDatas.FirstOrDefault(t => t.FDT_Name.ToUpper() == data)?.FDT_Value) + ";");
                }
                builder.Append(item.FRM_Date.ToShortDateString() + ";");
                builder.Append("\n");
            }
            return builder.ToString();
        }
        // A field holding the separator, a quote or a line break is quoted, its quotes doubled.
        private static string CsvField(string value) =>
            value != null && value.IndexOfAny(new[] { ';', '"', '\n', '\r' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        /// <summary>
        /// Reports whether filePath resolves inside baseFolder. Both are made absolute, which
        /// collapses .. segments, and the root gets a trailing separator so a sibling such as
        /// files2 doesn't match a base named files. For example, base /srv/forms with a request of
        /// /../x gives /srv/x, which lacks the /srv/forms/ prefix and is rejected. The comparison
        /// is ordinal and so case-sensitive, and any path GetFullPath rejects returns false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            try
            {
                // An empty or null base resolves to the current directory.
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
                if (!Path.EndsInDirectorySeparator(root))
                {
                    root += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(filePath);
                return fullPath.StartsWith(root, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True only with onlyContainsFile, a key equal to file ignoring case, and a first value
        /// that is an empty string. A missing or null first value gives a null length, so the key
        /// is kept; the check looks at the field's first value, not the current row's value.
        /// </summary>
        private bool ShouldSkipFile(string item, List<string> values, bool onlyContainsFile)
        {
            return onlyContainsFile
                   && (string.Equals(item, "file", StringComparison.OrdinalIgnoreCase)
                       && values.FirstOrDefault()?.Length == 0);
        }

        #endregion

    }
}
