/*
 * Page response shapes: page lists and details, id and title pairs, and per-language links for a
 * page.
 */
namespace Dashboard.Backend.BLL.DTO.Response.Page
{
    public class PageViewModel
    {
        public List<global::Dashboard.Backend.DAL.Entity.Page> Pages { get; set; }
        public global::Dashboard.Backend.DAL.Entity.Page Page { get; set; }
    }

    public class MultiModelDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }

    public class Language
    {
        public Language() { }
        public Language(string lang, int id, string url)
        {
            this.lang = lang;
            this.id = id;
            this.url = url;
        }
        public string lang { get; set; }
        public int id { get; set; }
        public string url { get; set; }
    }

    public class LanguageList
    {
        public LanguageList(int pageId)
        {
            // Starts with exactly one entry, so a LanguageList for page 7 holds lang 'tr', id 7
            // and an empty url.
            languages = new List<Language> { new Language("tr", pageId, "") };
        }
        public List<Language> languages { get; set; }
    }
}
