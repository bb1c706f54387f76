/*
 * Turns an infix expression into a tree of nodes and evaluates it to a number or a true/false
 * string. ExpressionTokenizer hands Parse one operand or operator token per call, reading true and
 * false as 1 and 0. Parse keeps operand nodes and integer operator codes in two ValueStack objects
 * and builds NumberNode, UnaryNode and BinaryNode objects by code rank. EvaluateToString walks the
 * tree from the root. Nodes return boxed numbers or ErrorMarker, and errors travel as
 * ExpressionException with a text position.
 */
namespace DataAccess
{
using System;

abstract class ExpressionNode {
	/// <summary>
	/// Nodes return this exact string object when they cannot compute; EvaluateToString checks for
	/// it by reference, not by content.
	/// </summary>
	public static string ErrorMarker = "#Error!";
	/// <summary>
	/// Holds the code of the last operator reduced in Parse's final loop and is set only on the
	/// root. EvaluateToString uses it to choose between numeric and true/false output.
	/// </summary>
	internal int OperatorCode = -1;

	protected internal ExpressionNode() {
	}

	/// <summary>
	/// Codes rank by their tens digit, and lower codes bind tighter. 11-13 are unary -, ! and ~; 21
	/// is **; 31-33 are * / %; 41-42 are + and binary -; 51-54 are comparisons; 61-62 are == and
	/// !=; then 71 &amp;, 81 ^, 91 |, 101 &amp;&amp; and 111 ||. 1 and 2 are the parentheses. In
	/// 3**3*2, the * reduces the pending ** first, giving 54.
	/// </summary>
	public static ExpressionNode Parse(String expression) {

		if (StringHelper.IsEmpty(expression)) {
			return null;
		}
        int lastOperator = -1;
        ValueStack operands = new ValueStack();
		ValueStack operators = new ValueStack();
		// 100000 is handed to the operator stack first as a bottom marker; the closing loop stops
		// when Pop yields 100000 or more.
		operators.Push(100000);

        ExpressionTokenizer tokenizer = new ExpressionTokenizer(expression);
		int code = 100000;
		int lastType = -1;
		try {
			for (; ; ) {
				String token = tokenizer.NextToken();
				if (StringHelper.IsEmpty(token)) {
					break;
				}
				switch (tokenizer.GetTokenType()) {
				case 2:
					operands.Push(new NumberNode(tokenizer.GetPosition(), token));
					break;
				case 1:
					code = GetOperatorCode(token, lastType, code);
					if (code > 10) {
						// Pending operators below limit, of the same rank or tighter, are reduced
						// first, so equal ranks group left to right. In 8-3-2, the second '-'
						// reduces 8-3, and the result is 3.
						int limit = (code / 10 + 1) * 10;
						// Unary codes get limit 10, which no popped code can satisfy, so a prefix
						// operator never reduces earlier ones and waits for its operand.
						if (limit == 20) {
							limit = 10;
						}
						int top;
						while ((top = Pop(operators)) < limit && top > 10) {
							Reduce(operands, top);
						}
						// The code that stopped the loop is put back beneath the new one; it is
						// the opening parenthesis, the bottom marker or a looser operator.
						operators.Push(top);
						operators.Push(code);
						break;
					} else if (code == 1) {
						operators.Push(code);
						break;
					} else if (code == 2) {
						int top;
						while ((top = Pop(operators)) > 10) {
							Reduce(operands, top);
						}
					}
					break;
				default:
					throw new ExpressionException(tokenizer.GetPosition(), "Unknow token: " + token + ".");
				}
				lastType = tokenizer.GetTokenType();
			}
			// Reduces whatever remains. lastOperator ends as the last code reduced here, the
			// loosest top-level operator: in 1>=2 || 3!=4 && 5<=5 it is 111, so the result prints
			// as true. Operators reduced at a ')' never reach it, so (1<2) takes the numeric path.
			while ((code = Pop(operators)) < 100000) {
				lastOperator = code;
				Reduce(operands, code);
			}
		} catch (ExpressionException ex) {
			// Errors raised with position -1 take the tokenizer's current position, and any other
			// exception is wrapped with that position too.
			if (ex.GetPosition() == -1) {
				ex.SetPosition(tokenizer.GetPosition());
			}
            throw ex;
		} catch (System.Exception ex2) {
			throw new ExpressionException(tokenizer.GetPosition(), StringHelper.GetMessage(ex2));
		}
		if (operands.Size() != 1) {
			throw new ExpressionException(-1, "Invalid expression");
		}
        ExpressionNode root = (ExpressionNode) operands.Pop();
		root.OperatorCode = lastOperator;
		return root;
	}

	public string EvaluateToString(String[] args) {
        Object result = Evaluate(args);
		if (result == (object) ExpressionNode.ErrorMarker) {
			throw new ExpressionException(GetPosition(), "Unable to evaluate the expr. "
					+ "Index: " + GetPosition() + ".");
		}
        double number = ToDouble(result);
        // A numeric result whose root code is a comparison, equality, &&, || or ! prints as true
        // when above 0 and false otherwise. Every other result goes through StringHelper.FormatDouble.
        if (IsNumeric(result) && (OperatorCode == 51 ||
                OperatorCode == 52 ||
                OperatorCode == 53 ||
                OperatorCode == 54 ||
                OperatorCode == 61 ||
                OperatorCode == 62 ||
                OperatorCode == 101 ||
                OperatorCode == 111 ||
                OperatorCode == 12
                )
                ) {
            return number > 0 ? "true" : "false";
        }
        return StringHelper.FormatDouble(number);
	}

	private static int Pop(ValueStack stack) {
        int value = (int) stack.Pop();
		return value;
	}

	private static int GetOperatorCode(String token, int lastType, int lastCode) {
        int code;
		if (token.Equals("(")) {
			code = 1;
		} else if (token.Equals(")")) {
			code = 2;
		} else if (token.Equals("-")) {
			// A '-' after an operand (lastType 2) or after ')' (lastCode 2) is subtraction, code
			// 42; anywhere else it is negation, code 11. In -1--1 the first and third are 11 and
			// the second is 42, giving 0.
			code = ((lastType == 2 || lastCode == 2) ? 42 : 11);
		} else if (token.Equals("!")) {
			code = 12;
		} else if (token.Equals("~")) {
			code = 13;
		} else if (token.Equals("**")) {
			code = 21;
		} else if (token.Equals("*")) {
			code = 31;
		} else if (token.Equals("/")) {
			code = 32;
		} else if (token.Equals("%")) {
			code = 33;
		} else if (token.Equals("+")) {
			code = 41;
		} else if (token.Equals("<")) {
			code = 51;
		} else if (token.Equals("<=")) {
			code = 52;
		} else if (token.Equals(">=")) {
			code = 53;
		} else if (token.Equals(">")) {
			code = 54;
		} else if (token.Equals("==")) {
			code = 61;
		} else if (token.Equals("!=")) {
			code = 62;
		} else if (token.Equals("&")) {
			code = 71;
		} else if (token.Equals("^")) {
			code = 81;
		} else if (token.Equals("|")) {
			code = 91;
		} else if (token.Equals("&&")) {
			code = 101;
		} else if (token.Equals("||")) {
			code = 111;
		} else {
			throw new ExpressionException(-1, "Cannot parse operator: " + token + ".");
		}
		return code;
	}

	private static String GetOperatorText(int code) {
		
		String text;
		switch (code) {
		case 1:
			text = "(";
			break;
		case 2:
			text = ")";
			break;
		case 11:
			text = "-";
			break;
		case 12:
			text = "!";
			break;
		case 13:
			text = "~";
			break;
		case 21:
			text = "**";
			break;
		case 31:
			text = "*";
			break;
		case 32:
			text = "/";
			break;
		case 33:
			text = "%";
			break;
		case 41:
			text = "+";
			break;
		case 42:
			text = "-";
			break;
		case 51:
			text = "<";
			break;
		case 52:
			text = "<=";
			break;
		case 53:
			text = ">=";
			break;
		case 54:
			text = ">";
			break;
		case 61:
			text = "==";
			break;
		case 62:
			text = "!=";
			break;
		case 71:
			text = "&";
			break;
		case 81:
			text = "^";
			break;
		case 91:
			text = "|";
			break;
		case 101:
			text = "&&";
			break;
		case 111:
			text = "||";
			break;
		default:
			throw new ExpressionException(-1, "Unknown operator index.");
		}
		return text;
	
	}

	/// <summary>
	/// Takes the right operand off the operand stack first, then the left for binary codes, which
	/// matches BinaryNode's (right, left) constructor order. Unary codes 11-13 take only one node.
	/// </summary>
	private static void Reduce(ValueStack operands, int code) {
        ExpressionNode right;
		if (operands.Size() < 1) {
			throw new ExpressionException(-1, "Missing operands for " + GetOperatorText(code) + ".");
		}
		right = (ExpressionNode) operands.Pop();
		if (code == 11 || code == 12 || code == 13) {
			operands.Push(new UnaryNode(code, right));
			return;
		}
		if (operands.Size() < 1) {
			throw new ExpressionException(-1, "Missing operands for " + GetOperatorText(code) + ".");
		}
        ExpressionNode left = (ExpressionNode) operands.Pop();
		operands.Push(new BinaryNode(code, right, left));
	}
	
	public abstract int GetPosition();
	
	protected internal abstract Object Evaluate(string[] args);

	protected internal static bool IsNumeric(Object value) {
        bool numeric = (value is Double || value is Int32);
        return numeric;
	}

	protected internal static double ToDouble(Object value) {
		double number;
		if (value is Double) {
			number = (double) value;
		} else if (value is Int32) {
			number = Convert.ToDouble(value);

		} else {
			number = double.NaN;
		}
		return number;
	}
}


sealed class NumberNode: ExpressionNode {
	private String text;
	internal int position;
	
	public NumberNode(int position, String text) {
        this.position = position;
        this.text = text;
	}
	protected internal override Object Evaluate(String[] args) {

		try {

			// An @p operand reads from args. The text after '@p' goes through StringHelper.ParseInt
			// with -1 as the second argument, then 1 is subtracted, and the resulting index must
			// be above -1.
			if (this.text.StartsWith("@p")) {
				String indexText = TextHelper.Substring(this.text, 2);
				int index = StringHelper.ParseInt(indexText, -1) - 1;
				if (args != null && args.Length > 0 && index > -1) {
					return StringHelper.ParseDouble(args[index], 0d);
				}
			} else {
				return StringHelper.ParseDouble(this.text, 0d);
			}
		} catch (Exception) {}
		throw new ExpressionException(position, "Unable to convert the value [" + this.text
				+ "] to double.");
	}

	public override int GetPosition() {
		int value = this.position;
		return value;
	}
}
	
sealed class UnaryNode: ExpressionNode {
	private int op;
	private ExpressionNode operand;
	public UnaryNode(int op, ExpressionNode operand) {
		this.op = op;
		this.operand = operand;
	}
	protected internal override Object Evaluate(String[] args) {
        Object value = operand.Evaluate(args);
		
		if (IsNumeric(value)) {
            double number = ToDouble(value);
			// Logical not gives 1 when the operand is 0 or less and 0 otherwise. ~ truncates to
			// int before complementing, so ~2.7 gives -3.
			switch (this.op) {
			case 11:
				return 0.0 - number;
			case 12:
				return number > 0 ? 0 : 1;
			case 13:
                int bits = (int) number;
				return ~bits;
			}
		}
		return ExpressionNode.ErrorMarker;
	}

	public override int GetPosition() {
        int value = this.operand.GetPosition();
		return value;
	}
}
	
sealed class BinaryNode: ExpressionNode {
	private int op;
    private ExpressionNode right;
    private ExpressionNode left;
	public BinaryNode(int op, ExpressionNode right, ExpressionNode left) {
		this.right = right;
        this.left = left;
		this.op = op;
	}
	protected internal override Object Evaluate(String[] args) {
        // Both sides are always evaluated, right first, even for && and ||. A non-numeric value on
        // either side yields ErrorMarker.
        Object rightValue = right.Evaluate(args);
        Object leftValue = this.left.Evaluate(args);
		if (!IsNumeric(rightValue) || !IsNumeric(leftValue)) {
			return ExpressionNode.ErrorMarker;
		}
        double rightNumber = ToDouble(rightValue);
        double leftNumber = ToDouble(leftValue);
		switch (this.op) {
		case 21:
			return System.Math.Pow(leftNumber, rightNumber);
		case 31:
			return leftNumber * rightNumber;
		case 32:
			return leftNumber / rightNumber;
		case 33:
			return leftNumber % rightNumber;
		case 41:
			return leftNumber + rightNumber;
		case 42:
			return leftNumber - rightNumber;
		case 51:
			return leftNumber < rightNumber ? 1 : 0;
		case 52:
			return leftNumber <= rightNumber ? 1 : 0;
		case 53:
			return leftNumber >= rightNumber ? 1 : 0;
		case 54:
			return leftNumber > rightNumber ? 1 : 0;
		case 61:
			return leftNumber == rightNumber ? 1 : 0;
		case 62:
			return leftNumber == rightNumber ? 0 : 1;
		// Bitwise operators truncate both sides to int first, so 5.9 & 3 is 5 & 3 = 1.
		case 71: {
            int rightBits = (int) rightNumber;
            int leftBits = (int) leftNumber;
			return leftBits & rightBits;
		}
		case 81: {
            int rightBits = (int) rightNumber;
            int leftBits = (int) leftNumber;
			return leftBits ^ rightBits;
		}
		case 91: {
            int rightBits = (int) rightNumber;
            int leftBits = (int) leftNumber;
			return leftBits | rightBits;
		}
		case 101:
			return (leftNumber > 0 && rightNumber > 0) ? 1 : 0;
		case 111:
			return (leftNumber > 0 || rightNumber > 0) ? 1 : 0;
		}
		return ExpressionNode.ErrorMarker;
	}

	public override int GetPosition() {
        int value = this.left.GetPosition();
		return value;
	}
}



/// <summary>
/// Token type 2 marks an operand and 1 an operator. Each NextToken call returns one token and
/// leaves position at the next unread character.
/// </summary>
sealed class ExpressionTokenizer {
	private String text;
	private int position;
	private int tokenType;
	public ExpressionTokenizer(String text) {
		this.text = text;
		position = 0;
		this.tokenType = -1;
    }

    public String NextToken() {
        if (StringHelper.IsEmpty(text)) {
            return text;
        }
        this.tokenType = -1;

        InfoBuilder token = new InfoBuilder();
        for (; position < text.Length; position++) {
            char current = text[position];
            // Whitespace is skipped even inside an operand, so 1 2 reads as the single token 12.
            if (Char.IsWhiteSpace(current)) {
                continue;
            }
            if (Char.IsDigit(current) || ('.' == current) || ('@' == current)) {
                if (this.tokenType == -1) {
                    this.tokenType = 2;
                }
                if (this.tokenType == 2) {
                    if (current == '.' && token.Length() == 0) {
                        token.Append('0');
                    }
                    token.Append(current);
                } else if (this.tokenType == 1) {
                    break;
                }
                continue;
            } else if (Char.IsLetter(current)) {
                if (this.tokenType == -1) {
                    this.tokenType = 2;
                }
                // In the branch where token.Length() is not above 0, a case-insensitive true or false
                // returns 1 or 0 at once. Other letters join the token, which is how @p1 forms.
                if (token.Length() > 0) {
                    token.Append(current);
                    continue;
                } else {
                    if (Matches("true")) {
                        return "1";
                    } else if (Matches("false")) {
                        return "0";
                    }
                    token.Append(current);
                    continue;
                }
            }
            // An operator character ends a pending operand without being consumed; otherwise it
            // becomes a one- or two-character operator token.
            if (this.tokenType == -1) {
                this.tokenType = 1;
            }
            if (this.tokenType == 2) {
                break;
            }
            token.Append(current);
            switch (current) {
            case '*':
                TryAppend(token, '*');
                break;
            case '<':
                TryAppend(token, '=');
                break;
            case '>':
                TryAppend(token, '=');
                break;
            case '=':
                if (!TryAppend(token, '=')) {
                    throw new ExpressionException(position + 1, "Unknown operator.");
                }
                break;
            case '!':
                TryAppend(token, '=');
                break;
            case '&':
                TryAppend(token, '&');
                break;
            case '|':
                TryAppend(token, '|');
                break;
            default:
                break;
            }
            position++;
            break;
        }
        return token.Build();
    }

	public int GetPosition() {
        int value = this.position;
		return value;
	}

	public int GetTokenType() {
        int value = this.tokenType;
		return value;
	}

	private bool Matches(String word) {
        int length = word.Length;
        // Compares the lowercased TextHelper.Substring result for position to position + length with
        // the word, and moves position past it only on a match.
        if (this.text.Length >= position + length && TextHelper.Substring(this.text, position, position + length).ToLower().Equals(word.ToLower())) {
            position += length;
			return true;
		}
		return false;
	}

	private bool TryAppend(InfoBuilder token, char expected) {
        // Takes the next character into the token only when it is the expected one, so <= becomes
        // one token while <5 leaves <.
        if (position + 1 < this.text.Length && this.text[position + 1] == expected) {
            token.Append(expected);
            position++;
            return true;
        } else {
            return false;
        }
	}
}
	
sealed class ExpressionException: Exception {
	private int position;
	public ExpressionException (int position, String message): base(message) {
		this.position = position;
	}
	public int GetPosition() {
		int value = this.position;
		return value;
	}
	public void SetPosition(int position) {
		this.position = position;
	}
}
}
