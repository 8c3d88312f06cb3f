/*
 * Reads a string property, returning an empty string instead of throwing when the key is missing
 * from the token.
 */
using Newtonsoft.Json.Linq;

namespace System
{
    internal static class JTokenExtensions
    {
        public static string IfNullEmptyString(this JToken token, string key)
        {
            if (token[key] == null)
            {
                return string.Empty;
            }
            else
            {
                return token[key].Value<string>();
            }
        }
    }
}
