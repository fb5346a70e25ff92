/*
 * Static helpers that turn strings and SimpleJSON nodes into numbers or text with a fallback
 * value, join integers into a comma list, and filter or check strings.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;

public class DataLib
{
	public static int parseToInt(string src, int defVal=0)
	{
		if (string.IsNullOrEmpty(src))
			return defVal;

		int outVal = defVal;
		// TryParse writes 0 into outVal on failure, so the fallback is returned explicitly: "abc"
		// with defVal 5 gives 5, not 0.
		if (!int.TryParse(src, out outVal)) {
			return defVal;
		}
		return outVal;
	}

	public static float parseToFloat(string src, float defVal=0.0f)
	{
		if (string.IsNullOrEmpty(src))
			return defVal;
		float outVal = defVal;
		if (!float.TryParse(src, out outVal)) {
			return defVal;
		}
		return outVal;
	}

	public static double parseToDouble(string src, double defVal=0.0f)
	{
		double outVal;
		return string.IsNullOrEmpty(src) || !double.TryParse(src, out outVal) ? defVal : outVal;
	}

	public static string arrayToString(IEnumerable<int> arrs)
	{
		string retStr = string.Empty;
		if (arrs != null) {
			bool isFirst = true;
			foreach (int val in arrs) {
				// A comma goes only between values, so 1, 2, 3 gives "1,2,3"; null or empty input
				// gives an empty string.
				retStr = retStr + (isFirst ? string.Empty : ","  )+ val.ToString ();
				if (isFirst) {
					isFirst = false;
				}
			}
		}
		return retStr;
	}

	public static bool isValidEmail(string email)
	{
		if (System.Text.RegularExpressions.Regex.IsMatch(email, @"^(\w+\.)*\w+@(\w+\.)+[A-Za-z]+$"))
			return true;
		return false;
	}

	public static string getOnlyAlphanumeric(string source)
	{
		if (source == null)
			return null;

		// Lowercasing first keeps uppercase letters, so "Ab-3!" gives "ab3".
		source = source.ToLower ();

		string retText = string.Empty;
		System.Char c;
		for (int i = 0; i < source.Length; i++) {
			c = source [i];
			if ((((c >= 'a') && ( c <= 'z')) || ((c >= '0')  && (c <= '9')))){
				retText += c;
			}
		}

		return retText;
	}

	public static string loadString_json(JSONNode jsonNode, string defVal = null)
	{
		if (jsonNode == null || jsonNode.Value == null)
            return defVal;

        return jsonNode.Value;
    }

	public static int loadInt_json(JSONNode jsonNode, int defVal = 0)
	{
        // An empty value counts as missing, so only non-empty text reaches AsInt.
        if (jsonNode == null || string.IsNullOrEmpty(jsonNode.Value))
            return defVal;

        return jsonNode.AsInt;
    }
}
