/*
 * Builds a User by decoding the payload segment of the access token, which is Base64Url-encoded
 * JSON, and reading claims from it. GetUserFromResult passes the raw token to ParseIdToken, then
 * reads each field through GetTokenValue or GetRoles. Those two helpers swallow lookup errors and
 * return null or an empty string instead of throwing.
 */
using MiniPOS.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;

namespace MiniPOS.Helpers
{
    public static class AuthenticationResultHelper
    {
        public static User GetUserFromResult(TokenModel authResult)
        {
            var authJObject = ParseIdToken(authResult.AccessToken);
            return new User
            {
                Id = GetTokenValue(authJObject, "sub"),
                Token = authResult.AccessToken,
                RefreshToken = authResult.RefreshToken,
                Email = GetTokenValue(authJObject, "email"),
                FullName = GetTokenValue(authJObject, "fullname"),
                Name = GetTokenValue(authJObject, "name"),
                Mobile = GetTokenValue(authJObject, "phone_number"),
                TenantId = GetTokenValue(authJObject, "tenantid"),
                Roles = GetRoles(authJObject, "role"),
            };
        }        
        
        /// <summary>
        /// An array claim gives all its elements as strings, and a scalar claim gives a one-element
        /// array. A missing claim makes token null, so token.Type throws and the catch leads to
        /// null.
        /// </summary>
        private static string[] GetRoles(JObject data, string key)
        {
            try
            {
                var token = data[key];
                if (token.Type== JTokenType.Array)
                {
                    // An empty array claim also yields null rather than an empty array.
                    return token.HasValues ? token.ToArray().Select(x => x.ToString()).ToArray() : null;
                }
                var value=token.ToString(); 
                return new[] { value };
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Expects at least two dot-separated parts. A token with no dot throws
        /// IndexOutOfRangeException, which is not caught here and reaches the caller.
        /// </summary>
        private static JObject ParseIdToken(string idToken)
        {
            // ID token will come in three parts; header.payload.sig
            idToken = idToken.Split('.')[1];

             idToken = Base64UrlDecode(idToken);

            return JObject.Parse(idToken);

        }
        /// <summary>
        /// Base64Url decoding. Need to decode non Base64-URL encoded strings
        /// since the encoding may have been stripped.
        /// </summary>
        private static string Base64UrlDecode(string s)
        {
            // Maps the URL-safe alphabet back to standard Base64; input already in standard form
            // is unchanged.
            s = s.Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of four. Length 10 gives (4 - 2) % 4 = 2 '=' characters, and
            // length 12 gives (4 - 0) % 4 = 0.
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            var byteArray=Convert.FromBase64String(s);
            return Encoding.UTF8.GetString(byteArray, 0, byteArray.Count());
        }
        /// <summary>
        /// Returns the claim as a string, or its first child when it has values, such as the first
        /// entry of an array claim. A missing key gives null, and an exception gives the initial
        /// empty string.
        /// </summary>
        private static string GetTokenValue(Newtonsoft.Json.Linq.JObject data, string key)
        {
            string result = string.Empty;
            try
            {
                var token = data[key];
                if (token == null)
                {
                    // A missing "fullname" claim falls back to "name", so FullName and Name can
                    // hold the same text.
                    if (key=="fullname")
                    {
                        token = data["name"];
                        if (token == null)
                        {
                            result = null;
                            return result;
                        }
                        else
                        {
                            result = token.HasValues ? ((Newtonsoft.Json.Linq.JContainer)token).First.ToString() : token.ToString();
                            return result;
                        }
                    }
                    result = null;
                    return result;
                }
                result = token.HasValues ? ((Newtonsoft.Json.Linq.JContainer)token).First.ToString() : token.ToString();
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
