/*
 * Adds a JSON round-trip copy for any object and case-insensitive parsing of a string into an
 * enum.
 */
using Newtonsoft.Json;
using System;

namespace GalbeRio.UtilityClass
{
    public static class Extensions
    {
        public static T Clone<T>(this T instance)
        {
            var json = JsonConvert.SerializeObject(instance);
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T ToEnum<T>(this string value)
        {
            // A name that matches no member throws ArgumentException.
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
