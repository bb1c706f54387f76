/*
 * Creates each formatter by class name through EngineHandle and calls Format directly, so no
 * engine context or Info defaults are involved. The tests cover the path, file-on-disk, tab,
 * comparison, escaping and expression formatters, including their results on blank input and the
 * exceptions they raise on bad parameters.
 */
using System;
using System.IO;
using System.Xml.Linq;
using DataAccess;
using MelmeTro.Formatters;

public class FormatterTests
{
    /// <summary>
    /// The value goes in as Format's first argument and the params in order. Lookup is
    /// case-insensitive, so "filename" finds its class.
    /// </summary>
    static string Run(string name, string value, params string[] param)
    {
        return ((RSBFormatter)EngineHandle.Create(name)).Format(value, param);
    }

    [Fact]
    public void FileNameAndExtensionComeFromThePathAndBlankGivesEmpty()
    {
        Assert.Equal("report.htm", Run("filename", "/data/report.htm"));
        Assert.Equal(".gz", Run("fileext", "/data/archive.tar.gz"));
        Assert.Equal("", Run("filename", "   "));
        Assert.Equal("", Run("fileext", null));
        // The rsb: prefix is stripped because XElement.Parse throws on a namespace prefix that is
        // not declared.
        string info = ((RSBFormatter)EngineHandle.Create("fileext")).Info().Replace("rsb:", "");
        Assert.Equal("The extension of the file, ie '.htm'.", (string)XElement.Parse(info).Element("output").Attribute("desc"));
    }

    [Fact]
    public void FileFormattersReadTheFileOnDisk()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "12345");
        // A fixed write time makes the expected "s" string exact; the creation time is read back
        // instead because it depends on when the file was made.
        File.SetLastWriteTime(path, new DateTime(2020, 5, 6, 7, 8, 9));
        Assert.Equal("5", Run("filesize", path));
        Assert.Equal("2020-05-06T07:08:09", Run("filemtime", path));
        Assert.Equal(File.GetCreationTime(path).ToString("s"), Run("filectime", path));
        Assert.Equal("yes", Run("fileexists", path, "yes", "no"));
        File.Delete(path);
        Assert.Equal("false", Run("fileexists", path));
        // Once the file is gone, fileexists gives "false" but filesize throws
        // FileNotFoundException.
        Assert.Throws<FileNotFoundException>(() => Run("filesize", path));
    }

    [Fact]
    public void FileTimeNowIsTheCurrentFileTime()
    {
        long before = DateTime.Now.ToFileTime();
        long now = long.Parse(Run("filetimenow", null));
        Assert.InRange(now, before, DateTime.Now.ToFileTime());
    }

    [Fact]
    public void ExpandTabsUsesEightOrTheGivenWidth()
    {
        // Each tab becomes a fixed run of spaces, not a jump to the next tab stop: with width 2,
        // "a\tb" gives two spaces, where a stop at column 2 would give one.
        Assert.Equal("a        b", Run("expandtabs", "a\tb"));
        Assert.Equal("a  b", Run("expandtabs", "a\tb", "2"));
    }

    [Fact]
    public void EqualsPicksItsResultsAndNeedsAValue()
    {
        Assert.Equal("true", Run("equals", "test", "test"));
        // The comparison is case-sensitive, so "Test" against "test" picks the fourth param, "no".
        Assert.Equal("no", Run("equals", "Test", "test", "yes", "no"));
        Assert.Throws<RSBException>(() => Run("equals", "x"));
    }

    [Fact]
    public void EscapeCharacterEscapesSinglesAndCollapsesPairs()
    {
        Assert.Equal("a\\'b", Run("escapecharacter", "a'b", "'", "\\"));
        // A doubled quote collapses to one unescaped quote, while the lone trailing quote gets the
        // escape character: "a''b'" becomes "a'b\'".
        Assert.Equal("a'b\\'", Run("escapecharacter", "a''b'", "'", "\\"));
        Assert.Throws<RSBException>(() => Run("escapecharacter", "a", "'"));
        Assert.Throws<RSBException>(() => Run("escapecharacter", "a", "", "\\"));
    }

    [Fact]
    public void ExpressionEvaluatesWithPrecedenceAndMarksSyntaxErrors()
    {
        // Traced left to right within a level: (2-3)*4 = -4, /5 = -0.8, %13 = -0.8, -8 = -8.8, *9
        // = -79.2, +1 = -78.2.
        Assert.Equal("-78.2", Run("expression", null, "1+((2-3)*4/5%(6+7)-8)*9"));
        // The long tail shows double arithmetic: 3.3*4.4/5.5%6.6 = 2.64, and 1.1+2.2 is slightly
        // above 3.3.
        Assert.Equal("0.6600000000000001", Run("expression", null, "1.1+2.2-3.3*4.4/5.5%6.6"));
        Assert.Equal("true", Run("expression", null, "1>=2 || 3!=4 && 5<=5"));
        // ** binds tighter than *: 3**3 = 27, then 27*2 = 54.
        Assert.Equal("54", Run("expression", null, "3**3*2"));
        DataAccessException e = Assert.Throws<DataAccessException>(() => Run("expression", null, "1+*2"));
        // The message ends with the expression and a caret three spaces in, under the 2 that
        // follows the stray *.
        Assert.EndsWith("1+*2" + Environment.NewLine + "   ^", e.Message);
    }
}
