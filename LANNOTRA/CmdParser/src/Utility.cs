using System;
using System.Globalization;

namespace LANNOTRA
{
    public static class Utility
    {
        /// <summary>
        /// The number a field holds, or 0 for text that is empty or not a number.
        /// </summary>
        public static float Str2Float(string text)
        {
            float value = 0;
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                value = 0;
            return value;
        }

        /// <summary>
        /// A value with its sign, at least intDigits digits before the point and decDigits after
        /// it: Float2Str(-2.5f, 3, 3) gives "-002.500".
        /// </summary>
        public static string Float2Str(float value, int intDigits, int decDigits)
        {
            string format = new string('0', intDigits) + "." + new string('0', decDigits);
            return (value < 0 ? "-" : "+") + Math.Abs(value).ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
