/*
 * Converts enum members into display pairs by putting a space before each capital letter, and
 * checks whether an integer is one of an enum type's defined values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.Backend.Helpers;

public static class EnumHelper
{
    public static List<(T, string)> GetEnumList<T>() where T : struct, Enum
    {
        // A member named NumericType becomes (its value, "Numeric Type"); TrimStart removes the
        // space added before the leading capital.
        return Enum.GetNames<T>().Select(x => (Enum.Parse<T>(x), string.Concat(x.Select(y => char.IsUpper(y) ? $" {y}" : y.ToString())).TrimStart(' '))).ToList();
    }

    public static bool IsNumberValidEnumValue<T>(int Number) where T : struct, Enum
    {
        return Enum.GetValues<T>().Cast<int>().Contains(Number);
    }

    public static bool IsNumberValidEnumValue<T>(object EnumValue) where T : struct, Enum
    {
        var intValue = (int)EnumValue;

        return Enum.GetValues<T>().Cast<int>().Contains(intValue);
    }

    public static string GetEnumName(Enum enumValue)
    {
        return string.Concat(enumValue.ToString().Select(y => char.IsUpper(y) ? $" {y}" : y.ToString())).TrimStart(' ');
    }
}
