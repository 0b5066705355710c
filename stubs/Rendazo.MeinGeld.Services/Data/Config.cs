// Stand-in for the program's settings store (outside code, not in this repository): values per scope, module and
// key, kept in memory; reading looks at the current scope, then the user scope, then the default.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rendazo.MeinGeld.Services.Configurations
{
    public static class Config
    {
        public enum Scope
        {
            Current,
            User
        }

        private static readonly Dictionary<Tuple<Scope, string, string>, object> Values = new Dictionary<Tuple<Scope, string, string>, object>();

        public static int GetIntProperty(string module, string key, int defaultValue)
        {
            return Convert.ToInt32(GetProperty(module, key, defaultValue), CultureInfo.InvariantCulture);
        }

        public static bool GetBoolProperty(string module, string key, bool defaultValue)
        {
            return Convert.ToBoolean(GetProperty(module, key, defaultValue), CultureInfo.InvariantCulture);
        }

        public static double GetDoubleProperty(string module, string key, double defaultValue)
        {
            return Convert.ToDouble(GetProperty(module, key, defaultValue), CultureInfo.InvariantCulture);
        }

        public static string GetStringProperty(string module, string key, string defaultValue)
        {
            var value = GetProperty(module, key, defaultValue);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static void SetProperty(Scope scope, string module, string key, object value)
        {
            Values[Tuple.Create(scope, module, key)] = value;
        }

        public static void RemoveProperty(Scope scope, string module, string key)
        {
            Values.Remove(Tuple.Create(scope, module, key));
        }

        private static object GetProperty(string module, string key, object defaultValue)
        {
            if (Values.TryGetValue(Tuple.Create(Scope.Current, module, key), out var value)
                || Values.TryGetValue(Tuple.Create(Scope.User, module, key), out value))
                return value;
            return defaultValue;
        }
    }
}
