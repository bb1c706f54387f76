/*
 * QuoteStyle tells the SQL writers how to quote names and whether TOP or LIMIT is available.
 */
namespace DataAccess {
  public class QuoteStyle {
    public char OpenQuote = '[';
    public char CloseQuote = ']';
    public string WhitespaceChars = " \r\n\t";
    public bool LimitSupported;
    public bool TopSupported;

    public QuoteStyle(char quoteChar, bool limitSupported, bool topSupported)
      : this(quoteChar, quoteChar, limitSupported, topSupported) { }

    public QuoteStyle(char openQuote, char closeQuote, bool limitSupported, bool topSupported) {
      this.OpenQuote = openQuote;
      this.CloseQuote = closeQuote;
      this.LimitSupported = limitSupported;
      this.TopSupported = topSupported;
    }

    /// <summary>
    /// Bracket quoting pairs with LIMIT, double quotes with TOP, and PlainQuoting writes neither
    /// row limit.
    /// </summary>
    public static QuoteStyle Brackets = new QuoteStyle('[', ']', true, false);
    public static QuoteStyle DoubleQuoting = new QuoteStyle('"', false, true);
    public static QuoteStyle PlainQuoting = new QuoteStyle('"', false, false);
  }
}
