/*
 * Extracts the file name, extension included, from the path in the attribute value. It returns
 * Core.EMPTY when StringHelper.IsEmpty or StringHelper.IsBlank holds for the value, and filename is an
 * empty subclass with the same behaviour.
 */
namespace MelmeTro.Formatters {
using System;
using System.IO;
using DataAccess;
/// <summary>
/// Returns file name from the path passed as argument.
/// Example: [rss:attr | filename() ]
///  
/// </summary>
public class getfilename : SingleValueNotNullFormatter, RSBFormatter
{
	/// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | " + StringHelper.GetName(this) + "()]' desc='Returns the file name from the path represented by attribute value.'>"
		+ Core.FPATHNS + "<output desc='The name of the file, including the file extension.'/></rsb:info>";
	}
	
	/// <summary>
	/// Returns the main body content after all formatting has been performed on it.
	/// </summary>
	/// <param name="aval">The value to format.</param>
	/// <param name="param">The set of parameter values passed to the formatter.</param>
	/// <returns>The formatted content.</returns>
	public override String Format(String aval, String[] param) {
		if (StringHelper.IsEmpty(aval) || StringHelper.IsBlank(aval)) {
			return Core.EMPTY;
		}
		
		return System.IO.Path.GetFileName(aval);
	}
}

public class filename : getfilename {}

}
