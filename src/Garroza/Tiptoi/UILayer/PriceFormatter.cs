/*
 * Turns a product's three optional regional prices into one display string with one line per price
 * that is present, such as "12,99 € (AT)". GetPrices builds each line through BuildPriceString,
 * which keeps only the numeric part of the stored price and swaps its decimal point for a comma.
 */
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
    public static class PriceFormatter
    {
        const string PRICE_FORMAT = "{0} {1} ({2})";

        public static string GetPrices(ProductStockStatus productStatus)
        {
            var formattedList = new List<string>
            {
                BuildPriceString(productStatus.PriceDE, "€", "D"),
                BuildPriceString(productStatus.PriceAT, "€", "AT"),
                BuildPriceString(productStatus.PriceCH, "CHF", "CH")
            };

            // Absent prices come back as empty strings and are dropped here, so no blank lines
            // appear; the order stays DE, AT, CH.
            var priceListString = string.Join("\n", formattedList.Where(p => !string.IsNullOrEmpty(p)));

            if (string.IsNullOrEmpty(priceListString))
            {
                // Used when none of the three prices is present.
                return "--";
            }

            return priceListString;
        }

        static string BuildPriceString(Optional<string> price, string currencySign, string countryShorthand)
        {
            if (!price.IsPresent)
            {
                return "";
            }

            var split = UnifyPrice(price.Get());

            return string.Format(PRICE_FORMAT, split, currencySign, countryShorthand);
        }

        static string UnifyPrice(string price)
        {
            return RemoveCurrencyText(price).Replace('.', ',');
        }

        static string RemoveCurrencyText(string s)
        {
            // Keeps the text before the first space and returns a string with no space unchanged,
            // e.g. "12.99 EUR" becomes "12.99", which UnifyPrice turns into "12,99".
            return s.Split(' ')[0];
        }
    }
}
