using System;
using System.Collections.Generic;
using System.Globalization;

namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Reads typed values out of the dictionaries that requests and responses carry. The JSON parser
    /// gives objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, whole numbers as
    /// long and other numbers as double: these helpers convert numbers to the type that the caller asks for.
    /// </summary>
    public static class Helpers
    {
        #region Typed values

        /// <summary>
        /// The value under key, when it is of type T (or a number that converts to T).
        /// </summary>
        public static bool TryGetTypedValue<T>(this IDictionary<string, object> data, string key, out T value)
        {
            return TryGetTypedValue(data, key, default(T), out value);
        }

        /// <summary>
        /// The value under key, when it is of type T (or a number that converts to T); else defaultValue.
        /// </summary>
        public static bool TryGetTypedValue<T>(this IDictionary<string, object> data, string key, T defaultValue, out T value)
        {
            object raw;
            if (data != null && key != null && data.TryGetValue(key, out raw) && raw != null)
            {
                if (raw is T)
                {
                    value = (T)raw;
                    return true;
                }

                T converted;
                if (IsNumericType(typeof(T)) && TryConvertNumber(raw, out converted))
                {
                    value = converted;
                    return true;
                }
            }

            value = defaultValue;
            return false;
        }

        #endregion

        #region Numeric values

        /// <summary>
        /// The number under key converted to T, whatever numeric type it was parsed as; else defaultValue.
        /// </summary>
        public static bool TryGetNumericValue<T>(this IDictionary<string, object> data, string key, T defaultValue, out T value) where T : IConvertible
        {
            object raw;
            T converted;
            if (data != null && key != null && data.TryGetValue(key, out raw) && raw != null && TryConvertNumber(raw, out converted))
            {
                value = converted;
                return true;
            }

            value = defaultValue;
            return false;
        }

        #endregion

        #region Conversion

        // Converts a parsed number (or a numeric string) to T, an integer, floating point or enum type
        internal static bool TryConvertNumber<T>(object raw, out T value)
        {
            value = default(T);
            if (raw == null)
            {
                return false;
            }

            if (raw is T)
            {
                value = (T)raw;
                return true;
            }

            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                object number = raw;
                if (raw is string)
                {
                    double parsed;
                    if (!double.TryParse((string)raw, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                    {
                        return false;
                    }
                    number = parsed;
                }
                else if (raw is bool)
                {
                    number = ((bool)raw) ? 1 : 0;
                }
                else if (!IsNumericType(raw.GetType()))
                {
                    return false;
                }

                if (target.IsEnum)
                {
                    value = (T)Enum.ToObject(target, Convert.ToInt64(number, CultureInfo.InvariantCulture));
                    return true;
                }

                if (target == typeof(bool))
                {
                    value = (T)(object)(Convert.ToDouble(number, CultureInfo.InvariantCulture) != 0.0);
                    return true;
                }

                if (IsIntegerType(target) && (number is double || number is float || number is decimal))
                {
                    number = Math.Round(Convert.ToDouble(number, CultureInfo.InvariantCulture));
                }

                value = (T)Convert.ChangeType(number, target, CultureInfo.InvariantCulture);
                return true;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        private static bool IsNumericType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return true;
            }

            return IsIntegerType(type) || type == typeof(float) || type == typeof(double) || type == typeof(decimal);
        }

        private static bool IsIntegerType(Type type)
        {
            return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte)
                || type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort) || type == typeof(sbyte);
        }

        #endregion
    }
}
