/*
 * Extension methods that parse a string, or the name on the request user's identity, into a Guid.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using System;

namespace Dashboard.Backend.Helpers
{
    public static class ConversionsExtentsions
    {
        public static Guid ToGuid(this string value)
        {
            // Null maps to Guid.Empty; any other text that is not a Guid makes Guid.Parse throw a
            // FormatException.
            return value == null ? Guid.Empty : Guid.Parse(value);
        }

        public static Guid GetUserGuid(this HttpContext value)
        {
            return value.User.Identity.Name.ToGuid();
        }
    }
}
