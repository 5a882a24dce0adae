/*
 * Holds an amount in three currencies (soft, hard and points), each tagged in text by the sign
 * "s", "h" or "p". Amounts are parsed from strings such as "100s 5h" and combined with operators
 * that work per currency. They are formatted as plain numbers, localized names or colored icon
 * strings. Only Naturalize clamps values, so Spend and subtraction can leave negatives.
 */
using System;
using System.Text.RegularExpressions;
using Zenmetor.Localization;
using UnityEngine;

[Serializable]
public class Money
{
	public const string SC = "s";
	public const string HC = "h";
	public const string SP = "p";

	public int soft;
	public int hard;
	public int points;
	public string separator = " ";

	public Money()
	{
		soft = 0;
		hard = 0;
		points = 0;
	}

	public Money(int soft_, int hard_)
	{
		soft = soft_;
		hard = hard_;
		points = 0;
	}

	public Money(int soft_, int hard_, int points_)
	{
		soft = soft_;
		hard = hard_;
		points = points_;
	}

	/// <summary>
	/// Any sign other than HC or SC puts the amount into points.
	/// </summary>
	public Money(int amount, string currencySign)
	{
		if (currencySign == HC)
		{
			soft = 0;
			hard = amount;
			points = 0;
		}
		else if (currencySign == SC)
		{
			soft = amount;
			hard = 0;
			points = 0;
		}
		else
		{
			soft = 0;
			hard = 0;
			points = amount;
		}
	}

	/// <summary>
	/// Each space-separated token must be digits with exactly one currency sign, so "100s 5h" sets
	/// soft 100 and hard 5. A token with the sign at the front, such as "s100", passes the length
	/// check but matches no EndsWith and is ignored. Unparsable tokens are ignored too, and a
	/// repeated currency keeps the last value.
	/// </summary>
	public Money(string money)
	{
		string[] parts = money.Split(' ');
		foreach (string part in parts)
		{
			if (part == null || part.Length == 0)
				continue;

			char[] signs = new char[] { HC[0], SC[0], SP[0] };
			string number = part.Trim(signs);
			if (number.Length != part.Length - 1)
				continue;

			int value = 0;
			if (!int.TryParse(number, out value))
				continue;

			if (part.EndsWith(HC))
				hard = value;
			else if (part.EndsWith(SC))
				soft = value;
			else if (part.EndsWith(SP))
				points = value;
		}
	}

	public static string STR_COLOR_SC = "[#FFFFFF]";
	public static string STR_COLOR_HC = "[#FFCD2C]";
	public static string STR_COLOR_SP = "[#FFFFFF]";
	public static string STR_COLOR_WHITE = "[#FFFFFF]";

	public static bool IsValidCurrency(string currencySign)
	{
		return currencySign == HC || currencySign == SC || currencySign == SP;
	}

	private static Match GetStringMatchToMoney(string s)
	{
		// Matches a whole string of digits followed by one sign, with named groups Quantity and
		// Currency.
		Regex regex = new Regex(string.Format("^(?<Quantity>\\d+)(?<Currency>({0}|{1}|{2}))$", HC, SC, SP));
		return regex.Match(s);
	}

	public static bool SuccessMatch(string s)
	{
		if (string.IsNullOrEmpty(s))
			return false;

		char[] signs = new char[] { HC[0], SC[0], SP[0] };
		// IndexOfAny finds the first sign, so requiring it at the last position means exactly one
		// sign, at the end. "s" alone passes this step but then fails to parse as a number.
		if (s.IndexOfAny(signs) != s.Length - 1)
			return false;

		string number = s.Trim(signs);
		int value = 0;
		if (!int.TryParse(number, out value))
			return false;
		return true;
	}

	public void Naturalize()
	{
		soft = Mathf.Max(0, soft);
		hard = Mathf.Max(0, hard);
		points = Mathf.Max(0, points);
	}

	public void Add(Money c)
	{
		soft += c.soft;
		hard += c.hard;
		points += c.points;
	}

	public void Spend(Money c)
	{
		soft -= c.soft;
		hard -= c.hard;
		points -= c.points;
	}

	public bool Empty()
	{
		return soft == 0 && hard == 0 && points == 0;
	}

	/// <summary>
	/// Declared with new, so it runs only through a Money-typed reference. Non-positive currencies
	/// are skipped and no signs are written: soft 100 with points 5 gives "100 5". If nothing is
	/// positive, the result is "0".
	/// </summary>
	public new string ToString()
	{
		string result = string.Empty;
		if (soft > 0)
			result += soft.ToString();
		if (hard > 0)
		{
			if (result.Length > 0)
				result += separator;
			result += hard.ToString();
		}
		if (points > 0)
		{
			if (result.Length > 0)
				result += separator;
			result += points.ToString();
		}
		if (string.IsNullOrEmpty(result))
			result = "0";
		return result;
	}

	public string GetName()
	{
		string result = string.Empty;
		if (soft > 0)
			result += Strings.GetString("IDS_TEXTS_SC");
		if (hard > 0)
		{
			if (result.Length > 0)
				result += " ";
			result += Strings.GetString("IDS_TEXTS_HC");
		}
		if (points > 0)
		{
			if (result.Length > 0)
				result += " ";
			result += Strings.GetString("IDS_TEXTS_SP");
		}
		return result;
	}

	public string ToIconString(bool defaultValue)
	{
		string result = string.Empty;
		if (soft > 0)
			result += ToIconStringSC();
		if (hard > 0)
		{
			if (result.Length > 0)
				result += separator;
			result += ToIconStringHC();
		}
		if (points > 0)
		{
			if (result.Length > 0)
				result += separator;
			result += ToIconStringSP();
		}
		// With defaultValue set, an all-zero amount still shows the soft icon string with 0.
		if (defaultValue && string.IsNullOrEmpty(result))
			result = ToIconStringSC();
		return result;
	}

	public string ToIconString()
	{
		return ToIconString(false);
	}

	public string ToIconStringSC()
	{
		return string.Format("{0}{1} {2:n0}", STR_COLOR_SC, 'Ѫ', soft);
	}

	public string ToIconStringHC()
	{
		return string.Format("{0}{1} {2:n0}{3}", STR_COLOR_HC, 'ѫ', hard, STR_COLOR_WHITE);
	}

	public string ToIconStringSP()
	{
		return string.Format("{0}{1:n0} {2}{3}", STR_COLOR_SP, points, Strings.GetString("IDS_TEXTS_SP"), STR_COLOR_WHITE);
	}

	public static string FormatedMoney(int value)
	{
		return string.Format("{0:n0}", value);
	}

	public int GetCurrency(string currencySign)
	{
		if (currencySign == HC)
			return hard;
		if (currencySign == SC)
			return soft;
		return points;
	}

	public int sum
	{
		get { return soft + hard + points; }
	}

	public static Money operator +(Money c1, Money c2)
	{
		return new Money(c1.soft + c2.soft, c1.hard + c2.hard, c1.points + c2.points);
	}

	public static Money operator -(Money c1, Money c2)
	{
		return new Money(c1.soft - c2.soft, c1.hard - c2.hard, c1.points - c2.points);
	}

	public static Money operator -(Money c)
	{
		return new Money(-c.soft, -c.hard, -c.points);
	}

	public static Money operator *(Money c, float n)
	{
		// Each currency is floored separately: soft 15 times 0.5 gives 7.
		return new Money(Mathf.FloorToInt(c.soft * n), Mathf.FloorToInt(c.hard * n), Mathf.FloorToInt(c.points * n));
	}

	public static Money operator /(Money c, float n)
	{
		return new Money(Mathf.FloorToInt(c.soft / n), Mathf.FloorToInt(c.hard / n), Mathf.FloorToInt(c.points / n));
	}

	/// <summary>
	/// Counts how many whole times c2 fits in c1, using only the currencies that are non-zero in
	/// c2. For example, 100 soft and 10 hard divided by 30 soft and 4 hard gives min(3, 2) = 2. If
	/// c2 is all zero, the result is int.MaxValue.
	/// </summary>
	public static int operator /(Money c1, Money c2)
	{
		int result = int.MaxValue;
		if (!Mathf.Approximately(c2.soft, 0f))
			result = Mathf.Min(result, c1.soft / c2.soft);
		if (!Mathf.Approximately(c2.hard, 0f))
			result = Mathf.Min(result, c1.hard / c2.hard);
		if (!Mathf.Approximately(c2.points, 0f))
			result = Mathf.Min(result, c1.points / c2.points);
		return result;
	}

	/// <summary>
	/// These are flag values, so a check that fails on both currencies yields 3.
	/// </summary>
	[Flags]
	public enum CheckResult
	{
		Success = 0,
		FailedSoftCurrency = 1,
		FailedHardCurrency = 2,
	}
}
