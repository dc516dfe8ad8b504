/*
 * Fixed user-facing texts, mostly Turkish, for deletion, not-found, publishing and general success
 * or error outcomes; as const fields their values are copied into calling code at compile time, so
 * changing one needs its callers rebuilt.
 */
namespace Dashboard.Backend.BLL.Constant
{
    public static class Messages
    {
        public const string PageTypeUsing = "Bu sayfa tipi kullanılan sayfalar olduğu için silinemez.";
        public const string Delete = "Kayıt silindi.";
        public const string ContentNotFound = "İçerik bulunamadı.";
        public const string RootPageTR = "Ana Sayfa";
        public const string RootPageEn = "Home Page";
        public const string Success = "İşlem başarılı.";
        public const string Error = "Bir hata oluştu.";
        public const string PublishNotConfirmedParent = "Üst sayfa henüz yayına alınmamış.";
        public const string PublishNotConfirmedPage = "Sayfa henüz yayına alınmamış.";
    }
}
