/*
 * Compares the attribute value with the first parameter and returns one of two strings: the second
 * and third parameters when given, otherwise Core.TRUE or Core.FALSE. Info describes these inputs
 * as XML, and Format does the comparison.
 */
namespace MelmeTro.Formatters {
using System;
using DataAccess;

/// <summary>
/// Parameters: [rss:attr | equals(value[, ifequals][, ifnotequals])]
///             *value - The string to compare with the attribute value.
///             ifequals - The value returned if attribute value equals the value represented by the first parameter.
///             ifnotequals - The value returned if attribute value does not equal the value represented by the first parameter.
/// 
/// Returns: The string true/false or equals/notequals as described.
/// 
/// Example: [rss:attr | equals('test') ]
/// </summary>
public class equals : SingleValueNotNullFormatter, RSBFormatter
{
    /// <summary>
    /// Provides information about this Formatter, primarily used for diagnostic purposes.
    /// </summary>
    /// <returns>An information string, represented by XML</returns>
    public String Info() {
        return "<rsb:info title='[rss:attr | " + StringHelper.GetName(this) + "(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if it they are equal and false (or ifnotequals) if they are not.'>"
            + Core.FSTRINGNS + "<input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The value returned if attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The value returned if attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
    }

    /// <summary>
    /// Returns the main body content after all formatting has been performed on it.
    /// </summary>
    /// <param name="aval">The value to format.</param>
    /// <param name="param">The set of parameter values passed to the formatter.</param>
    /// <returns>The formatted content.</returns>
    public override String Format(String aval, String[] param)
    {
        // These defaults are used when the optional second and third parameters are missing.
        String t = Core.TRUE, f = Core.FALSE;
        // The comparison value is mandatory, so an empty parameter array fails at once.
        if (param.Length < 1)
            throw new RSBException(StringHelper.GetName(this), "Formatter accepts single valued parameter at least.");

        // Each optional result replaces its default only when present, so equals('x', 'yes')
        // returns 'yes' or Core.FALSE.
        if (param.Length > 1)
            t = param[1];
        // Parameters past the third are never read.
        if (param.Length > 2)
            f = param[2];

        // String.Equals here is ordinal and case-sensitive: with aval 'Test', equals('test') picks
        // f.
        String result = aval.Equals(param[0]) ? t : f;
        return result;
    }
}
}
