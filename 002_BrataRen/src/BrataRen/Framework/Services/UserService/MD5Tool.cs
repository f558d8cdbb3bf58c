/*
 * Turns a string into its MD5 digest written in hex, with no state kept between calls.
 */
using System.Security.Cryptography;
using System.Text;

namespace BrataRen.Framework.Services.UserService
{
    public static class MD5Tool
    {
        /// <summary>
        /// The MD5 of the UTF-8 bytes as 32 lower-case hex digits.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Encoding.UTF8.GetBytes throws on a null input.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // The x2 format pads each byte to two digits, so 0x0A becomes 0a.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
