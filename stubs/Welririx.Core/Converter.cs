// Stand-in for the framework's Welririx.Core.Converter: tolerant casts, 0 or "" where a value does not convert.
namespace Welririx.Core
{
    using System;
    using System.Globalization;

    public static class Converter
    {
        public static int CastToInt(object p_Value)
        {
            if (p_Value == null || p_Value is DBNull) return 0;
            if (p_Value is Enum) return Convert.ToInt32(p_Value);
            if (p_Value is IConvertible && !(p_Value is string))
            {
                try { return Convert.ToInt32(p_Value, CultureInfo.InvariantCulture); }
                catch (Exception) { return 0; }
            }
            int l_Int;
            return int.TryParse(p_Value.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l_Int) ? l_Int : 0;
        }

        public static double CastToDouble(object p_Value)
        {
            if (p_Value == null || p_Value is DBNull) return 0;
            if (p_Value is IConvertible && !(p_Value is string))
            {
                try { return Convert.ToDouble(p_Value, CultureInfo.InvariantCulture); }
                catch (Exception) { return 0; }
            }
            double l_Double;
            return double.TryParse(p_Value.ToString().Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out l_Double) ? l_Double : 0;
        }

        /// <summary>"true", "yes", "on" and "1" are true, whatever the case; anything else is false.</summary>
        public static bool StringToBoolean(string p_Value)
        {
            string l_Value = (p_Value ?? "").Trim().ToLowerInvariant();
            return l_Value == "true" || l_Value == "yes" || l_Value == "on" || l_Value == "1";
        }

        /// <summary>A bool as it is, or a string read as StringToBoolean reads it.</summary>
        public static bool CastToBoolFromBoolOrStr(object p_Value)
        {
            return p_Value is bool ? (bool)p_Value : StringToBoolean(CastToString(p_Value));
        }

        public static string CastToString(object p_Value)
        {
            return (p_Value == null || p_Value is DBNull) ? "" : Convert.ToString(p_Value, CultureInfo.InvariantCulture);
        }
    }
}
