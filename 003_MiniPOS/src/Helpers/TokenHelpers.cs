/*
 * JWT helpers: one reads the current user's token from GlobalSettings, and one checks that a user
 * has a token which parses and has not expired.
 */
using System.IdentityModel.Tokens.Jwt;
using MiniPOS.Models;
using System;

namespace MiniPOS.Helpers
{
    public static class TokenHelpers
    {
        private static JwtSecurityToken ParseToken(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            // A string the handler cannot read as a JWT gives null, which Valid treats as invalid.
            if (!handler.CanReadToken(token))
                return null;            
            var securityToken = handler.ReadJwtToken(token);
            return securityToken;
        }
        public static string GetToken()
        {
            var token = string.Empty;
            // A missing user or an empty token gives an empty string, not null.
            if (GlobalSettings.User != null  && !string.IsNullOrEmpty(GlobalSettings.User.Token))
            {
                token = GlobalSettings.User.Token;
            }                
            return token;
        }

        public static bool Valid(this User user)
        {
            if (user == null)
                return false;
            var token = user.Token;
            if (string.IsNullOrEmpty(token))
                return false;
            var securityToken = ParseToken(token);
            // ValidTo is UTC and is converted to local time before the comparison. A token with no
            // exp claim has ValidTo set to DateTime.MinValue, so it counts as expired.
            if (securityToken == null || securityToken.ValidTo.ToLocalTime() < DateTime.Now)
                return false;
            return true;
        }
    }
}
