/*
 * Helpers that read the caller's address from a request and turn text into URL slugs.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace Dashboard.Backend.BLL.Helpers
{
    public static class GenericHelper
    {
        public static string GetIPAddress(HttpRequest request)
        {
            var forwarded = request?.Headers["X-Forwarded-For"].FirstOrDefault();
            // The first X-Forwarded-For entry wins, e.g. 'a, b' gives 'a'; without the header the
            // connection's remote address is used, and a null request gives null.
            return !string.IsNullOrEmpty(forwarded) ? forwarded.Split(',')[0].Trim() : request?.HttpContext?.Connection.RemoteIpAddress?.ToString();
        }

        public static string GenerateSeoLink(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            // E.g. 'Çok Güzel Şey!' becomes 'cok guzel sey!' here, loses '!' below and ends as
            // 'cok-guzel-sey'; dots are kept.
            var s = text.ToLower(new CultureInfo("tr-TR")).Replace("ı", "i").Replace("ğ", "g").Replace("ü", "u").Replace("ş", "s").Replace("ö", "o").Replace("ç", "c");
            s = Regex.Replace(s.Normalize(NormalizationForm.FormD), @"\p{Mn}", "");
            s = Regex.Replace(s, @"[^a-z0-9\s\-\.]", "");
            return Regex.Replace(s.Trim(), @"[\s\-]+", "-");
        }
    }
}
