/*
 * Evaluates the arithmetic or logical expression given as the first parameter, ignoring the
 * attribute value, by parsing it with ExpressionNode and formatting the result. Syntax errors
 * become a DataAccessException whose message marks the failing position with a caret. Main runs a
 * fixed set of sample expressions through Check and prints whether each result string matches.
 */
namespace MelmeTro.Formatters {
using System;
using DataAccess;
/// <summary>
/// Expr - Evaluate mathematical expression.
///  
/// </summary>
public class Expression : SingleValueFormatter, RSBFormatter
{
	/// <summary>
	/// Provides information about this Formatter, primarily used for diagnostic purposes.
	/// </summary>
	/// <returns>An information string, represented by XML</returns>
	public String Info() {
		return "<rsb:info title='[rss:attr | expr(expression)]' desc='Evaluate mathematical expression.'>"
				+ Core.FSTRINGNS + "<input name='expression' desc='The expression'/><output desc='The value of expression.'/></rsb:info>";
	}

	
	/// <summary>
	/// Returns the main body content after all formatting has been performed on it.
	/// </summary>
	/// <param name="aval">The value to format.</param>
	/// <param name="param">The set of parameter values passed to the formatter.</param>
	/// <returns>The formatted content.</returns>
	public override String Format(String aval, String[] param) {
		if (param.Length < 1) {
			throw new RSBException(StringHelper.GetName(this), "Formatter accepts single valued parameter.");
		}
		String exp = param[0];
		// When StringHelper.IsEmpty holds for the expression, it is returned unchanged without
		// parsing.
		if (StringHelper.IsEmpty(exp)) { 
			return exp; 
		}
		String ret;
		try {
			// EvaluateToString gets null for args, so an @p operand has nothing to read and fails
			// with the conversion error.
			ret = ExpressionNode.Parse(exp).EvaluateToString(null);
		} catch(ExpressionException e) {
			String msg = "Invalid expression syntax.";
			int end = e.GetPosition();
			// Positions of 0 or less give the bare message. Otherwise the expression is echoed
			// between StringHelper.NewLine values and end - 1 spaces precede the ^, so position 3
			// prints two spaces and then the caret.
			if(end > 0) {
				msg += StringHelper.NewLine + exp + StringHelper.NewLine;
				for(int i = 0;i< end - 1;i++) {
					msg += " ";
				}
				msg += "^";
			}
			throw new DataAccessException(msg);
		}
		return ret;
	}
	

	
	public static void Main(String[] args) {
		Check("12+34+56+78+90", "270");
		Check("-15*2+3*(1+2)", "-21");
		Check("1+((2-3)*4/5%(6+7)-8)*9", "-78.2");
		Check("-1--1", "0");
		Check("1.1+2.2-3.3*4.4/5.5%6.6", "0.6600000000000001");
		Check("~1|2&3^4", "-2");
		Check("true || true && false", "true");
		Check("1>=2 || 3!=4 && 5<=5", "true");
		Check("1+2-3* 4/5 >=6<=7", "true");
		Check("1+2-3* 4/5 >=6<=7>8 <9&&10||11& 12|13**14%15^(16+17)", "true");
		Check("!!!!true+~~~~~2", "-2");
        Check("3**3*2", "54");
	}
	
	/// <summary>
	/// Compares the exact result text, so number formatting matters: 1.1+2.2-3.3*4.4/5.5%6.6 must
	/// print 0.6600000000000001.
	/// </summary>
	static void Check(String expression, String expected) {
		try {
			String result = ExpressionNode.Parse(expression).EvaluateToString(null);
			if (result.Equals(expected)) {
				System.Console.WriteLine("Passed...");
			}
			else {
				System.Console.WriteLine("Failed:[calc:" + expression + ", expected:" + expected
						+ ", result:" + result + "]...");
			}
		} catch (ExpressionException e) {
			System.Console.WriteLine("Failed:" + StringHelper.GetMessage(e));
		}
	}
	
}

}
