/*
 * Form submission shapes: FormResponseDto gathers field names, total counts split by whether
 * entries contain files, and typed rows, and FormDataDto holds one submission as name and value
 * pairs. Fields, ContainsFileDatas and Data start empty, while Datas starts null.
 */
namespace Dashboard.Backend.BLL.DTO.Response.Form
{
    public class FormResponseDto<T>
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public List<string> Fields { get; set; } = new();
        public int TotalCount { get; set; }
        public int ContainsFileCount { get; set; }
        public int NotContainsFileCount { get; set; }
        public List<string> ContainsFileDatas { get; set; } = new();
        public List<T> Datas { get; set; }
    }

    public class FormDataDto
    {
        public List<FormDataItem> Data { get; set; } = new();
    }

    public class FormDataItem
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
