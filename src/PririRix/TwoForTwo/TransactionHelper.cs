/*
 * Builds nested string-keyed dictionaries that describe a purchase: CreateProduct bundles arrays
 * made by CreateItem and CreateVirtualCurrency with one entry from CreateRealCurrency. Each call
 * returns a new dictionary, and arguments are stored exactly as given, including null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PririRix.TwoForTwo
{
	public static class TransactionHelper
	{
		public static Dictionary<string, object> CreateProduct(Dictionary<string, object>[] items, Dictionary<string, object> realCurrency, Dictionary<string, object>[] virtualCurrencies)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>()
			{
				{ "items", items },
				{ "realCurrency", realCurrency },
				{ "virtualCurrencies", virtualCurrencies }
			};

			return dict;
		}

		public static Dictionary<string, object> CreateRealCurrency(int price, string type)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>()
			{
				{ "realCurrencyAmount", price },
				{ "realCurrencyType", type }
			};

			return dict;
		}

		public static Dictionary<string, object> CreateRealCurrency(decimal price, string type)
		{
			// The decimal price is converted to float and rounded up, so 4.99 becomes 5 and 3.0
			// stays 3, and no fractional amount is stored.
			var priceFloat = (float)price;
			var priceInt = Mathf.CeilToInt(priceFloat);

			Dictionary<string, object> dict = new Dictionary<string, object>()
			{
				{ "realCurrencyAmount", priceInt },
				{ "realCurrencyType", type }
			};

			return dict;
		}

		public static Dictionary<string, object> CreateItem(int amount, string name, string type)
		{
			Dictionary<string, object> item = new Dictionary<string, object>()
			{
				{ "itemAmount", amount },
				{ "itemName", name },
				{ "itemType", type },
			};

			// The item fields sit one level down under an "item" key, not at the top level.
			Dictionary<string, object> dict = new Dictionary<string, object>()
			{
				{ "item", item }
			};

			return dict;
		}

		public static Dictionary<string, object> CreateVirtualCurrency(int amount)
		{
			Dictionary<string, object> item = new Dictionary<string, object>()
			{
				{ "virtualCurrencyAmount", amount },
				{ "virtualCurrencyName", "Coins" },
				{ "virtualCurrencyType", "COINS" }
			};

			Dictionary<string, object> dict = new Dictionary<string, object>()
			{
				{ "virtualCurrency", item }
			};

			return dict;
		}
	}
}
