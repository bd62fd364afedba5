using System;
using System.Globalization;

// Helper methods for common tasks like formatting numbers and currency.
// All functions/methods should use Extension methods.
namespace Utils
{
    public static class Formater
    {
        /// <summary>
        /// A fixed en-US culture keeps the group separator a comma on every device locale, so
        /// 1234567 formats as "1,234,567".
        /// </summary>
        private static CultureInfo s_USCulture = new CultureInfo("en-US");

        // Numbers

        public static string ToCurrency(this int number)
        {
            // Use N0 so the numbers don't have decimals
            return number.ToString("N0", s_USCulture);
        }

        public static string ToSignedCurrency(this int number)
        {
            // Use N0 so the numbers don't have decimals
            return number.ToString("N0", s_USCulture);
        }

        // Numbers

        public static string ToCurrency(this float number)
        {
            // Use N0 so the numbers don't have decimals
            return number.ToString("N0", s_USCulture);
        }

        public static string ToSignedCurrency(this float number)
        {
            // Use N0 so the numbers don't have decimals
            return number.ToString("N0", s_USCulture);
        }

        //Rounds to two decimals; values of 1000 or more lose their decimals.
        public static float TruncateDecimals(this float number)
        {
            int baseValue = (int)Math.Truncate(number);
            // Integer division truncates toward zero, so this means under 100 for positive values,
            // and every negative value takes this branch.
            if ((baseValue/10) < 10)
            {
                float f_decimalValue = (number - baseValue);
                // Decimals are kept only when the fraction is at least 0.01; 12.004 returns 12,
                // and 12.345 returns about 12.35.
                int i_decimalValue = (int)(f_decimalValue * 100);
                if (i_decimalValue != 0)
                {
                    f_decimalValue = (float)Math.Round(f_decimalValue, 2, MidpointRounding.AwayFromZero); 
                    return baseValue + f_decimalValue;
                }
                else return baseValue;

            }
            else if ((baseValue / 10) < 100)
            {
                float f_decimalValue = (number - baseValue);
                // From 100 to 999 the fraction must reach 0.1 to survive; 250.05 returns 250,
                // while 250.456 returns about 250.46.
                int i_decimalValue = (int)(f_decimalValue * 10);
                if (i_decimalValue != 0)
                {
                    f_decimalValue = (float)Math.Round(f_decimalValue, 2, MidpointRounding.AwayFromZero);
                    return baseValue + f_decimalValue;
                }
                else return baseValue;
            }
            else return baseValue;

        }
        /// <summary>
        /// Replaces escaped "\n" sequences with real line breaks
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string EscapeNewLine(this string text)
        {
            // Calling this on a null string throws, because Replace runs on the null receiver.
            return text.Replace("\\n", "\n");
        }

        public static string FormatIAPPrice(this float number)
        {
            // A whole price prints bare and any fraction forces two places: 5 gives "5" and 4.5
            // gives "4.50". No culture is passed, so the decimal separator follows the device
            // locale.
            int baseValue = (int)Math.Truncate(number);
            float f_decimalValue = (number - baseValue);


            if (f_decimalValue > 0)
            {
                return number.ToString("F2");
            }
            else
            {
                return number.ToString();
            }
        }
    }
}
