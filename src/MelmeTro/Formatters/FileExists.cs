/*
 * Chooses between two strings from the attribute value: the first parameter, or Core.TRUE, when
 * the test passes, and the second, or Core.FALSE, when it fails.
 */
namespace MelmeTro.Formatters {
using System;
using DataAccess;
/// <summary>
/// Returns true or (ifexists) if the file exists, false or (ifnonexists).
/// Example: [rss:attr | fileexists(ifexists, ifnonexists) ]
///  
/// </summary>
public class fileexists : SingleValueNotNullFormatter, RSBFormatter
{
    /// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true(or ifexist) if the file exists, false(or ifnotexist) otherwise.'>"
				+ Core.FPATHNS + "<input name='ifexist' desc='The value returned if file exists.' default= 'true' /><input name='ifnotexist' desc='The value returned if file does not exists.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
	}
	
	/// <summary>
	/// Returns the main body content after all formatting has been performed on it.
	/// </summary>
	/// <param name="aval">The value to format.</param>
	/// <param name="param">The set of parameter values passed to the formatter.</param>
	/// <returns>The formatted content.</returns>
	public override String Format(String aval, String[] param)
	{
	    // Each result is read only when present, and a null parameter array is allowed, so
	    // fileexists('yes') returns 'yes' or Core.FALSE.
	    String retexist = param != null && param.Length > 0? param[0]: Core.TRUE;
	    String retnotexist = param != null && param.Length > 1? param[1]: Core.FALSE;
		// The ifexist value is returned only when IsEmpty is false for aval and StringHelper.FileExists(aval)
		// is true.
		if (StringHelper.IsEmpty(aval) || !StringHelper.FileExists(aval))
			return retnotexist;
		
		return retexist;
	}
}

}
