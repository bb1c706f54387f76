/*
 * Returns the current time as rendered by TimeStamp.Now().Format("file"), ignoring the attribute value
 * and the parameters. Its base is SingleValueFormatter, unlike the SingleValueNotNullFormatter of
 * the file formatters.
 */
namespace MelmeTro.Formatters {
using System;
using DataAccess;
/// <summary>
/// Returns current filetime date and time.
/// Example: [rss:attr | filetimenow() ]
///  
/// </summary>
public class filetimenow : SingleValueFormatter, RSBFormatter
{
	/// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | " + StringHelper.GetName(this).ToLower() + "()]' desc='Returns the current system filetime date and time.'>"
				+ Core.FDATENS + "<output desc='Current date and time expressed as a system Filetime long.'/></rsb:info>";
	}
	
	/// <summary>
	/// Returns the main body content after all formatting has been performed on it.
	/// </summary>
	/// <param name="aval">The value to format.</param>
	/// <param name="param">The set of parameter values passed to the formatter.</param>
	/// <returns>The formatted content.</returns>
	public override String Format(String aval, String[] param) {
		// Neither aval nor param is read, so each call gives the time at that moment and the
		// output changes between calls.
		String date = DataAccess.TimeStamp.Now().Format("file");
		return date;
	}
}
}
