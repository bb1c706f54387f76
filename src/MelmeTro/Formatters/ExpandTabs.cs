/*
 * Replaces every tab in the value with a fixed run of spaces, eight by default or the width given
 * as the first parameter.
 */
namespace MelmeTro.Formatters {
using System;
using DataAccess;

/// <summary>
/// Parameters: [rss:attr | extendtabs([width]) ]
///
/// Returns: The original string value, but with tabs replaced by space characters.
/// 
/// Example: [rss:attr | extendtabs(5) ]
/// </summary>
public class expandtabs : SingleValueNotNullFormatter, RSBFormatter
{
    /// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | extendtabs([width])]' desc='Replaces all tab characters found in the attribute value, using spaces. If the tabsize specified by the parameter is not given, a default tab size of 8 characters is used.'>"
				+ Core.FSTRINGNS + "<input name='width' desc='The tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value, but with tabs replaced by space characters.'/></rsb:info>";
	}

	
	/// <summary>
	/// Returns the main body content after all formatting has been performed on it.
	/// </summary>
	/// <param name="aval">The value to format.</param>
	/// <param name="param">The set of parameter values passed to the formatter.</param>
	/// <returns>The formatted content.</returns>
	public override String Format(String aval, String[] param) {
		// This value is used when no parameter is given; when one is, StringHelper.ParseInt also
		// receives 8 as its second argument.
		int tabstop = 8;
		if(param != null && param.Length > 0) {
			tabstop = StringHelper.ParseInt(param[0], 8);
		}

        String tabStr = Core.EMPTY;
		// Builds the replacement text; a width of zero or less adds no spaces, so each tab becomes
		// Core.EMPTY alone.
		for (int j = 0; j < tabstop; j++)
		{
			tabStr += " ";
		}
		// Every tab gets the same number of spaces whatever its column. With width 4, a tab after
		// 'a' and one after 'bc' both become four spaces, so columns do not line up to tab stops.
		String result = aval.Replace("\t", tabStr);
		return result;
	}
}

}
