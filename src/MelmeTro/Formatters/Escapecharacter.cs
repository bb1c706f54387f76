/*
 * Puts an escape character before each occurrence of a chosen character in the value, and treats a
 * doubled occurrence as already escaped. Info reports the two required inputs as XML, and Format
 * does a single left-to-right scan.
 */
namespace MelmeTro.Formatters {
using System;

using DataAccess;
/// <summary>
/// Returns escaped character.
/// Example: [rss:attr | escapecharacter(toescape, escapewith) ]
///  
/// </summary>
public class escapecharacter : SingleValueNotNullFormatter, RSBFormatter
{
	/// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'>"
				+ Core.FHTMLNS + "<input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></rsb:info>";
	}

	
	/// <summary>
	/// Returns the main body content after all formatting has been performed on it.
	/// </summary>
	/// <param name="value">The value to format.</param>
	/// <param name="param">The set of parameter values passed to the formatter.</param>
	/// <returns>The formatted content.</returns>
	public override String Format(String value, String[] param) {
		// Both the character to escape and the escape character must be supplied.
		if (param.Length < 2)
		{
             throw new RSBException(StringHelper.GetName(this),"You passed an incorrect number of arguments to " + StringHelper.GetName(this));
		}
		// Empty parameters are rejected because the first character of each is read just below.
		if (param[0].Length <= 0 || param[1].Length <= 0)
		{
			throw new RSBException(StringHelper.GetName(this), "You passed incorrect arguments to " + StringHelper.GetName(this));
		}
		String ret = Core.EMPTY;
		// Only the first character of each parameter is used, so longer parameters are cut to it.
		char toEscape = param[0].ToCharArray()[0];
		char escapeWith = param[1].ToCharArray()[0];
		
		for (int i = 0; i < value.Length; i++)
		{
			// With toescape ' and escapewith \, a'b gives a\'b. a''b gives a'b, because the pair
			// collapses and ++i skips the second '. A final ' also gets the escape.
			if (value[i] == toEscape)
			{
				if (i + 1 < value.Length)
				{
					if (value[i + 1] != toEscape)
					{
						ret = ret + escapeWith;
						ret = ret + value[i];
					}
					else
					{
						ret = ret + value[i];
						++i;
					}
				}
				else
				{
					ret = ret + escapeWith;
					ret = ret + value[i];
				}
			}
			else
			{
				ret = ret + value[i];
			}
		}
		
		return ret;
	}
}
}
