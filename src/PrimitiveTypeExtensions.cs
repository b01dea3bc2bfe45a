/*
 * Extension helpers that build Unity rich-text strings, fill message templates and turn indexes
 * into letter labels, plus a few fixed UI colors. The tag wrappers only concatenate and do not
 * escape the text they wrap.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class PrimitiveTypeExtensions
{
    const int FORMAT_NUM = 5;

    public static string Color(this string s, Color c)
    {
        // ToHtmlStringRGB drops alpha, so the tag carries six hex digits and the color's alpha is
        // ignored.
        return "<color=#" + ColorUtility.ToHtmlStringRGB(c) + ">" + s + "</color>";
    }

    public static string Bold(this string s)
    {
        return "<b>" + s + "</b>";
    }

    public static string Italic(this string s)
    {
        return "<i>" + s + "</i>";
    }

    public static string BI(this string s)
    {
        return "<b><i>" + s + "</i></b>";
    }

    public static string SetColor(this string self)
    {
        return "<color=#FFDE7FFF>" + self + "</color>";
    }

    public static string SetSize(this string self, System.Int32 size)
    {
        return ("<size=" + size + ">") + self + "</size>";
    }

    public static string ReplaceMessage(this string message, Dictionary<string, string> replaceWords)
    {
        if (replaceWords == null) return message;

        // Replacements run in dictionary order on the growing result, so a value that contains a
        // later key can be replaced again.
        foreach (var word in replaceWords)
        {
            message = message.Replace(word.Key, word.Value);
        }
        return message;
    }

    public static string FormatMessage(this string message, params object[] insertWords)
    {
        // A null argument array returns the template unchanged; otherwise string.Format throws
        // FormatException if the template names a placeholder beyond the arguments given.
        if (insertWords == null) return message;

        message = string.Format(message, insertWords);
		
		return message;
    }

    //色
    public static Color JALRAREN_Orenge
    {
        get
        {
            return new Color32(255, 168, 0, 255);
        }
    }
    public static Color JALRAREN_Yellow
    {
        get
        {
            return new Color32(255, 224, 128, 255);
        }
    }
    public static Color JALRAREN_Grey
    {
        get
        {
            return new Color32(166, 166, 166, 255);
        }
    }
    public static Color JALRAREN_Black
    {
        get
        {
            return new Color32(76, 76, 76, 255);
        }
    }

    public static string ToAlphabet(this int index)
    {
        string value = string.Empty;
        while (true)
        {
            // Spreadsheet-style letters with no zero digit: 0 gives A, 25 gives Z and 26 gives AA.
            // Tracing 27: 27 % 26 = 1 prepends B and the index becomes 27/26-1 = 0; 0 prepends A
            // and the index becomes -1, so the loop stops with AB.
            value = Convert.ToChar(index % 26 + 65) + value;
            if ((index = index / 26 - 1) == -1) break;
        }
        return value;
    }

    public static bool nullequals(this string self, string other)
    {
        // Static string.Equals is ordinal and accepts null on either side, so two nulls are equal
        // and a null self does not throw.
        return string.Equals(self , other);
    }
}
