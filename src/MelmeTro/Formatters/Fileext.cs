/*
 * Returns the extension of the path in the attribute value, or Core.EMPTY when StringHelper.IsEmpty
 * holds for it. fileext is an empty subclass with the same behaviour.
 */
namespace MelmeTro.Formatters {
using System;
using System.IO;
using DataAccess;
/// <summary>
/// Returns file extension.
/// Example: [rss:attr | fileext() ]
///  
/// </summary>
public class getfileext : SingleValueNotNullFormatter, RSBFormatter
{
	/// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | " + StringHelper.GetName(this) + "()]' desc='Returns the file extension from the path represented by attribute value.'>"
		+ Core.FPATHNS + "<output desc=\"The extension of the file, ie '.htm'.\"/></rsb:info>";
	}
	
	/// <summary>
	/// Returns the main body content after all formatting has been performed on it.
	/// </summary>
	/// <param name="aval">The value to format.</param>
	/// <param name="param">The set of parameter values passed to the formatter.</param>
	/// <returns>The formatted content.</returns>
	public override String Format(String aval, String[] param) {
		if (StringHelper.IsEmpty(aval))
			return Core.EMPTY;
		
		// Path.GetExtension keeps the leading period and uses only the last one: report.htm gives
		// .htm, and archive.tar.gz gives .gz. The file need not exist.
		return Path.GetExtension(aval);
	}
}

public class fileext :  getfileext {}

}
