// Replacement for the helper library cs_net_lib, which can't be had: the unset marker, the
// defaults for unset dialog values, list parsing and the tolerant comparison.
using System.Collections.Generic;
using System.Globalization;

namespace cs_net_lib
{
    public static class Constants
    {
        /// <summary>The number that marks an unset value: the host's marker for an unset number.</summary>
        public const double DEF = -2147483648.0;
    }

    public static class Input
    {
        /// <summary>Sets value to fallback where value is unset; a set value stays.</summary>
        public static void Def(ref int value, int fallback)
        {
            if (value == int.MinValue)
            {
                value = fallback;
            }
        }

        public static void Def(ref double value, double fallback)
        {
            if (value == Constants.DEF)
            {
                value = fallback;
            }
        }

        public static void Def(ref string value, string fallback)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = fallback;
            }
        }

        /// <summary>Adds the numbers of a list written with spaces between them; other items are skipped.</summary>
        public static void ParseIntList(string text, ref List<int> list)
        {
            foreach (string item in Items(text))
            {
                int number;
                if (int.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    list.Add(number);
                }
            }
        }

        public static void ParseFloatList(string text, ref List<double> list)
        {
            foreach (string item in Items(text))
            {
                double number;
                if (double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    list.Add(number);
                }
            }
        }

        public static void ParseStringList(string text, ref List<string> list)
        {
            list.AddRange(Items(text));
        }

        private static string[] Items(string text)
        {
            return (text ?? "").Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public static class Compare
    {
        private const double Tolerance = 0.001;

        public static bool EQ(double a, double b)
        {
            return System.Math.Abs(a - b) < Tolerance;
        }

        public static bool NE(double a, double b)
        {
            return !EQ(a, b);
        }
    }

    /// <summary>The text in the user's language; no translations ship, so the text as given.</summary>
    public class CSLocalization
    {
        public CSLocalization(string name)
        {
        }

        public string GetText(string text)
        {
            return text;
        }
    }
}
