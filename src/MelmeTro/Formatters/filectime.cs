/*
 * Reports when the file named by the attribute value was created, or returns Core.EMPTY when
 * StringHelper.IsEmpty holds for the value. The FileInfo creation time is wrapped in a TimeStamp and
 * rendered with Format("s"). filectime is an empty subclass, so both class names behave the same.
 */
namespace MelmeTro.Formatters {
using System;
using System.IO;
using DataAccess;
/// <summary>
/// Returns file creation date and time.
/// Example: [rss:attr | filectime() ]
///  
/// </summary>
public class getfilectime : SingleValueNotNullFormatter, RSBFormatter
{
	/// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | " + StringHelper.GetName(this) + "()]' desc='Returns the creation time of a file represented by the attribute value.'>"
		+ Core.FPATHNS + "<output desc='The creation time of a file.'/></rsb:info>";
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
			return Core.EMPTY;
		
		// FileInfo does not check existence here; for a missing file, CreationTime reports a
		// default time instead of throwing.
		FileInfo fi = new FileInfo(aval);
		DataAccess.TimeStamp date = new DataAccess.TimeStamp(fi.CreationTime);
		return date.Format("s");
	}
}

public class filectime : getfilectime {}

}
