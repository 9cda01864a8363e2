/*
 * Stores and reads objects in Xamarin.Essentials Preferences as camelCase JSON strings. Every
 * failure is swallowed: Get falls back to the default, and Set simply writes nothing.
 */
using System;
using Xamarin.Essentials;

namespace MiniPOS.Helpers
{
    public static class PreferencesHelpers
    {
        public static T Get<T>(string key, T @default) where T : class
        {
            // A missing key yields an empty string. Deserializing it throws, the catch swallows
            // it, and @default is returned.
            var value = Preferences.Get(key,string.Empty);
            T result=@default;
            try
            {
                var options = GetSerializerSettings();
                result = System.Text.Json.JsonSerializer.Deserialize<T>(value,options);
            }catch (Exception)
            {
                
            }
            // A stored JSON "null" deserializes to null, which is returned instead of @default.
            return result;
        }
        public static void Set<T>(string key, T obj) where T : class
        {
            try
            {
                var options = GetSerializerSettings();               
                string value = System.Text.Json.JsonSerializer.Serialize(obj, options);
                Preferences.Set(key, value);
            }
            catch (Exception)
            {

            }
        }

        private static System.Text.Json.JsonSerializerOptions GetSerializerSettings()
        {
            // Get and Set share these options, so the camelCase keys written by Set match what Get
            // reads.
            return new System.Text.Json.JsonSerializerOptions { PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase, IgnoreReadOnlyFields = true };
        }
    }
}
