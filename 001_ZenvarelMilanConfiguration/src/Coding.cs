using System;
using System.Text;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// Reversible coding of secrets in the configuration files: Code gives the stored form,
    /// Encode the plain value again (Encode(Code(x)) == x); null stays null.
    /// </summary>
    public static class Coding
    {
        public static string Code(string sPlain)
        {
            return sPlain == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(sPlain));
        }

        public static string Encode(string sCoded)
        {
            return sCoded == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(sCoded));
        }
    }
}
