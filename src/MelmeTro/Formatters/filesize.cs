/*
 * Returns the size in bytes of the file named by the attribute value as decimal text, or
 * Core.EMPTY when StringHelper.IsEmpty holds for the value. filesize is an empty subclass with the
 * same behaviour.
 */
namespace MelmeTro.Formatters {
using System;
using System.IO;
using DataAccess;
/// <summary>
/// Returns file size.
/// Example: [rss:attr | filesize() ]
///  
/// </summary>
public class getfilesize : SingleValueNotNullFormatter, RSBFormatter
{
	/// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | " + StringHelper.GetName(this) + "()]' desc='Returns the file size from the path represented by attribute value.'>"
		+ Core.FPATHNS + "<output desc='The size of the file.'/></rsb:info>";
	}
	
	/// <summary>
	/// Returns the main body content after all formatting has been performed on it.
	/// </summary>
	/// <param name="aval">The value to format.</param>
	/// <param name="param">The set of parameter values passed to the formatter.</param>
	/// <returns>The formatted content.</returns>
    public override String Format(String aval, String[] param) {
        if (StringHelper.IsEmpty(aval)) {
            return Core.EMPTY;
        }
        // Unlike the time formatters, reading Length throws FileNotFoundException when no file
        // exists at the path, and it is not caught here.
        FileInfo fi = new FileInfo(aval);
        return "" + fi.Length;
    }
}

public class filesize : getfilesize {}
}
