/*
 * CreatePasswordHash produces the hash and salt to store together, and VerifyPasswordHash succeeds
 * only when given that same pair back with the original password.
 */
using System.Security.Cryptography;
using System.Text;

namespace Dashboard.Backend.BLL.Helpers
{
    /// <summary>Passwords are stored as an HMAC-SHA512 hash with its random key as the salt.</summary>
    public static class HashingHelper
    {
        public static void CreatePasswordHash(string password, out byte[] hash, out byte[] salt)
        {
            using var hmac = new HMACSHA512();
            // The parameterless constructor generates a random key, so each call yields a new
            // salt.
            salt = hmac.Key;
            hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(password));
        }

        public static bool VerifyPasswordHash(string password, byte[] hash, byte[] salt)
        {
            // Any null argument yields false instead of an exception.
            if (password == null || hash == null || salt == null) return false;
            using var hmac = new HMACSHA512(salt);
            // FixedTimeEquals also returns false when the lengths differ.
            return CryptographicOperations.FixedTimeEquals(hmac.ComputeHash(Encoding.UTF8.GetBytes(password)), hash);
        }
    }
}
