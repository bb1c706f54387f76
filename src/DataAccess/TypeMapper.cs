/*
 * Converts between the engine's type names (string, int, double, ...) and .NET types and values,
 * and holds the named parameters a query is run with.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DataAccess {
  internal static class TypeMapper {
    private static readonly string[] Names = { "string", "int", "long", "double", "decimal", "bool", "datetime", "date", "time", "byte", "short", "float", "type" };
    private static readonly Type[] Types = { typeof(string), typeof(int), typeof(long), typeof(double), typeof(decimal), typeof(bool), typeof(DateTime), typeof(DateTime), typeof(TimeSpan), typeof(byte), typeof(short), typeof(float), typeof(Type) };

    public static string ToTypeName(Type type) {
      int index = Array.IndexOf(Types, type);
      return index < 0 ? "string" : Names[index];
    }

    /// <summary>Unknown and empty names give string.</summary>
    public static Type ToType(string typeName) {
      int index = Array.IndexOf(Names, (typeName ?? "").ToLowerInvariant());
      return index < 0 ? typeof(string) : Types[index];
    }

    /// <summary>Parses record text to the type; null or empty text gives null, and text that does not parse stays text.</summary>
    public static object ParseValue(string text, string typeName, string format) {
      if (string.IsNullOrEmpty(text)) return null;
      Type type = ToType(typeName);
      try {
        if (type == typeof(string) || type == typeof(Type)) return text;
        if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
      } catch (FormatException) {
        return text;
      } catch (OverflowException) {
        return text;
      }
    }

    /// <summary>Converts an item attribute to a schema table cell; a missing value becomes DBNull.</summary>
    public static object ToColumnValue(string text, Type type, string format) {
      if (text == null) return DBNull.Value;
      if (type == typeof(Type)) return ToType(text);
      object value = ParseValue(text, ToTypeName(type), format);
      return value == null || value.GetType() != type ? DBNull.Value : value;
    }
  }

  internal static class ParameterLookup {
    public static string ToTypeName(Type type) { return TypeMapper.ToTypeName(type); }
    public static Type ToType(string typeName) { return TypeMapper.ToType(typeName); }

    /// <summary>
    /// Finds a parameter by name ignoring case and a leading @ on either side. A ? is numbered @0,
    /// @1, ... and takes the parameter at that position when none has its name.
    /// </summary>
    public static ParameterValue Find(ItemList<ParameterValue> parameters, string name) {
      foreach (ParameterValue parameter in parameters) {
        if (TextHelper.EqualsIgnoreCase(parameter.Name.TrimStart('@'), name.TrimStart('@'))) return parameter;
      }
      int position;
      return int.TryParse(name.TrimStart('@'), out position) && position < parameters.Count ? parameters[position] : null;
    }

    public static bool ContainsName(string name, ItemList<string> names) {
      foreach (string candidate in names) {
        if (TextHelper.EqualsIgnoreCase(candidate, name)) return true;
      }
      return false;
    }
  }

  public class ParameterValue {
    public string Name;
    public string Value;
    /// <summary>The parameter's type name.</summary>
    public string TypeName;

    public ParameterValue(string name, string value) {
      Name = name;
      Value = value;
    }
  }
}
