using System.Collections.Generic;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// The sign shown before a store price. A currency without a known sign shows its code.
    /// </summary>
    public static class CurrencyHelper
    {
        private static readonly Dictionary<string, string> Symbols = new Dictionary<string, string>
        {
            { "USD", "$" },
            { "EUR", "€" },
            { "GBP", "£" },
            { "JPY", "¥" },
            { "RUB", "₽" }
        };

        public static string GetCurrencySymbol(string isoCurrencyCode)
        {
            string symbol;
            if (isoCurrencyCode != null && Symbols.TryGetValue(isoCurrencyCode, out symbol))
            {
                return symbol;
            }
            return isoCurrencyCode + " ";
        }
    }
}
