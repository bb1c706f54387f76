/*
 * Reports the last write time of the file named by the attribute value, wrapped in a TimeStamp and
 * rendered with Format("s"), or Core.EMPTY when StringHelper.IsEmpty holds for the value. filemtime is an
 * empty subclass, so both names behave the same.
 */
namespace MelmeTro.Formatters {
using System;
using System.IO;
using DataAccess;
/// <summary>
/// Returns file last modification date and time.
/// Example: [rss:attr | filemtime() ]
///  
/// </summary>
public class getfilemtime : SingleValueNotNullFormatter, RSBFormatter
{
	/// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | " + StringHelper.GetName(this) + "()]' desc='Returns the last modification time of a file represented by the attribute value.'>"
		+ Core.FPATHNS + "<output desc='The last modification time of a file.'/></rsb:info>";
	}
	
	/// <summary>
	/// Returns the main body content after all formatting has been performed on it.
	/// </summary>
	/// <param name="aval">The value to format.</param>
	/// <param name="param">The set of parameter values passed to the formatter.</param>
	/// <returns>The formatted content.</returns>
	public override String Format(String aval, String[] param)
	{
		if (StringHelper.IsEmpty(aval))
		{
			return Core.EMPTY;
		}
		
		// LastWriteTime is read without an existence check, so a missing file yields a default
		// time rather than an exception.
		FileInfo fi = new FileInfo(aval);
		DataAccess.TimeStamp date = new DataAccess.TimeStamp(fi.LastWriteTime);
		return date.Format("s");
	}
}

public class filemtime : getfilemtime {}

}
