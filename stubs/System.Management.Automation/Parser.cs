/*
 * Turns script text into a ScriptBlock in one pass: Tokenize first splits the whole text into
 * tokens ending with an End token, and the recursive-descent methods then walk that list through
 * the shared cursor m_Pos, so statement, pipeline, element and expression parsing all advance the
 * same position. It reads only a small part of the PowerShell language: keywords such as if or
 * foreach are read as plain command names, and there are no method calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace System.Management.Automation
{
    internal enum TokenKind
    {
        Word, Variable, String, Number, Param, Pipe, Semi, NewLine,
        LBrace, RBrace, LParen, RParen, LBracket, RBracket, Comma, Amp, Assign, End
    }

    internal sealed class Token
    {
        public TokenKind Kind;
        public string Text;
        public object Value;
        public int Start;
        public int End;
        public bool Colon;
    }

    /// <summary>
    /// Reads the script forms the engine runs: statements split by ';' and new lines,
    /// assignments, pipelines of commands, '&amp;' calls of script blocks and expressions
    /// (variables with properties, quoted strings, numbers, comma lists, comparisons joined by
    /// -and / -or, script blocks with a param() block).
    /// </summary>
    internal sealed class Parser
    {
        private const string WordStops = "|;(){}[],=&'\"\n\r\t ";
        /// <summary>
        /// Only these eight comparisons exist here, so PowerShell operators such as -match,
        /// -contains or -ceq are not recognized, and a chained comparison such as 1 -eq 1 -eq 1,
        /// which PowerShell evaluates, is rejected here.
        /// </summary>
        private static readonly string[] s_Comparisons = { "-eq", "-ne", "-gt", "-ge", "-lt", "-le", "-like", "-notlike" };

        private readonly string m_Text;
        private readonly List<Token> m_Tokens;
        private int m_Pos;

        private Parser(string text)
        {
            m_Text = text;
            m_Tokens = Tokenize(text);
        }

        public static ScriptBlock ParseScript(string text)
        {
            Parser p = new Parser(text);
            ScriptBlock sb = p.ParseBlock(text, TokenKind.End);
            return sb;
        }

        #region Tokenizer

        private static List<Token> Tokenize(string s)
        {
            List<Token> list = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int start = i;
                Token t = new Token();
                if (c == ' ' || c == '\t' || c == '\r')
                {
                    i++;
                    continue;
                }
                if (c == '#')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    continue;
                }
                switch (c)
                {
                    case '\n': t.Kind = TokenKind.NewLine; i++; break;
                    case ';': t.Kind = TokenKind.Semi; i++; break;
                    case '|': t.Kind = TokenKind.Pipe; i++; break;
                    case '{': t.Kind = TokenKind.LBrace; i++; break;
                    case '}': t.Kind = TokenKind.RBrace; i++; break;
                    case '(': t.Kind = TokenKind.LParen; i++; break;
                    case ')': t.Kind = TokenKind.RParen; i++; break;
                    case '[': t.Kind = TokenKind.LBracket; i++; break;
                    case ']': t.Kind = TokenKind.RBracket; i++; break;
                    case ',': t.Kind = TokenKind.Comma; i++; break;
                    case '&': t.Kind = TokenKind.Amp; i++; break;
                    case '=': t.Kind = TokenKind.Assign; i++; break;
                    case '\'':
                    case '"':
                        t.Kind = TokenKind.String;
                        t.Value = ReadString(s, ref i);
                        break;
                    case '$':
                        i++;
                        while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '?' || s[i] == ':'
                            || (s[i] == '.' && i + 1 < s.Length && (char.IsLetter(s[i + 1]) || s[i + 1] == '_'))))
                        {
                            i++;
                        }
                        t.Kind = TokenKind.Variable;
                        t.Text = s.Substring(start + 1, i - start - 1);
                        break;
                    default:
                        while (i < s.Length && WordStops.IndexOf(s[i]) < 0) i++;
                        t.Text = s.Substring(start, i - start);
                        double number;
                        if (c == '-' && t.Text.Length > 1 && char.IsLetter(t.Text[1]))
                        {
                            t.Kind = TokenKind.Param;
                            t.Colon = t.Text.EndsWith(":");
                            t.Text = t.Text.TrimEnd(':').Substring(1);
                        }
                        else if ((char.IsDigit(c) || c == '-' || c == '.') &&
                            double.TryParse(t.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        {
                            t.Kind = TokenKind.Number;
                            int n;
                            t.Value = int.TryParse(t.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? (object)n : number;
                        }
                        else
                        {
                            t.Kind = TokenKind.Word;
                        }
                        break;
                }
                t.Start = start;
                t.End = i;
                list.Add(t);
            }
            list.Add(new Token { Kind = TokenKind.End, Start = s.Length, End = s.Length });
            return list;
        }

        /// <summary>
        /// A quoted string: doubled quotes stand for one, and in double quotes a backtick escapes
        /// the next character.
        /// </summary>
        private static string ReadString(string s, ref int i)
        {
            // Unlike PowerShell, double-quoted strings here do not expand $variables or
            // subexpressions, and a backtick escape knows only n, r and t: any other character,
            // such as 0 or a, is kept as itself.
            char quote = s[i++];
            StringBuilder sb = new StringBuilder();
            while (i < s.Length)
            {
                char c = s[i++];
                if (c == quote)
                {
                    if (i < s.Length && s[i] == quote)
                    {
                        sb.Append(quote);
                        i++;
                        continue;
                    }
                    return sb.ToString();
                }
                if (c == '`' && quote == '"' && i < s.Length)
                {
                    char e = s[i++];
                    sb.Append(e == 'n' ? '\n' : e == 'r' ? '\r' : e == 't' ? '\t' : e);
                    continue;
                }
                sb.Append(c);
            }
            throw new ParseException("The string is missing the terminator: " + quote + ".");
        }

        #endregion

        #region Parser

        private Token Peek { get { return m_Tokens[m_Pos]; } }

        private Token Next()
        {
            return m_Tokens[m_Pos++];
        }

        private Token Expect(TokenKind kind)
        {
            if (Peek.Kind != kind)
            {
                throw new ParseException(string.Format("Expected {0} at position {1} of the script.", kind, Peek.Start));
            }
            return Next();
        }

        private void SkipSeparators()
        {
            while (Peek.Kind == TokenKind.NewLine || Peek.Kind == TokenKind.Semi) m_Pos++;
        }

        private bool AtStatementEnd
        {
            get
            {
                TokenKind k = Peek.Kind;
                return k == TokenKind.NewLine || k == TokenKind.Semi || k == TokenKind.End ||
                    k == TokenKind.RBrace || k == TokenKind.RParen || k == TokenKind.Pipe;
            }
        }

        private ScriptBlock ParseBlock(string text, TokenKind stop)
        {
            List<ParamDecl> parameters = new List<ParamDecl>();
            List<Statement> body = new List<Statement>();
            SkipSeparators();
            if (Peek.Kind == TokenKind.Word && string.Equals(Peek.Text, "param", StringComparison.OrdinalIgnoreCase) &&
                m_Tokens[m_Pos + 1].Kind == TokenKind.LParen)
            {
                m_Pos += 2;
                parameters = ParseParams();
            }
            SkipSeparators();
            while (Peek.Kind != stop)
            {
                if (Peek.Kind == TokenKind.End)
                {
                    throw new ParseException("Missing closing '}' in statement block.");
                }
                body.Add(ParseStatement());
                if (!AtStatementEnd || Peek.Kind == TokenKind.Pipe || Peek.Kind == TokenKind.RParen)
                {
                    throw new ParseException(string.Format("Unexpected token '{0}' at position {1} of the script.", Peek.Text ?? Peek.Kind.ToString(), Peek.Start));
                }
                SkipSeparators();
            }
            return new ScriptBlock(text, parameters, body);
        }

        private List<ParamDecl> ParseParams()
        {
            List<ParamDecl> list = new List<ParamDecl>();
            while (true)
            {
                while (Peek.Kind == TokenKind.NewLine) m_Pos++;
                if (Peek.Kind == TokenKind.RParen)
                {
                    m_Pos++;
                    return list;
                }
                ParamDecl d = new ParamDecl();
                if (Peek.Kind == TokenKind.LBracket)
                {
                    d.TypeName = ReadTypeName();
                }
                d.Name = Expect(TokenKind.Variable).Text;
                if (Peek.Kind == TokenKind.Assign)
                {
                    m_Pos++;
                    d.Default = ParsePrimary();
                }
                list.Add(d);
                while (Peek.Kind == TokenKind.NewLine) m_Pos++;
                if (Peek.Kind == TokenKind.Comma) m_Pos++;
            }
        }

        /// <summary>
        /// "[int]" or "[datetime[]]": the text between the outer brackets.
        /// </summary>
        private string ReadTypeName()
        {
            int open = Expect(TokenKind.LBracket).Start;
            int depth = 1;
            while (depth > 0)
            {
                Token t = Next();
                if (t.Kind == TokenKind.LBracket) depth++;
                else if (t.Kind == TokenKind.RBracket) depth--;
                else if (t.Kind == TokenKind.End) throw new ParseException("Missing ']' in a type name.");
                if (depth == 0)
                {
                    return m_Text.Substring(open + 1, t.Start - open - 1).Trim();
                }
            }
            return null;
        }

        private Statement ParseStatement()
        {
            if (Peek.Kind == TokenKind.Variable && m_Tokens[m_Pos + 1].Kind == TokenKind.Assign)
            {
                string name = Next().Text;
                m_Pos++;
                return new Statement { Assign = name, Pipeline = ParsePipeline() };
            }
            return new Statement { Pipeline = ParsePipeline() };
        }

        private List<Element> ParsePipeline()
        {
            List<Element> elements = new List<Element>();
            elements.Add(ParseElement(true));
            while (Peek.Kind == TokenKind.Pipe)
            {
                m_Pos++;
                while (Peek.Kind == TokenKind.NewLine) m_Pos++;
                elements.Add(ParseElement(false));
            }
            return elements;
        }

        private Element ParseElement(bool first)
        {
            Element e = new Element();
            if (Peek.Kind == TokenKind.Amp)
            {
                m_Pos++;
                e.Target = ParsePrimary();
                e.Args = ParseArgs();
            }
            else if (Peek.Kind == TokenKind.Word)
            {
                e.CommandName = Next().Text;
                e.Args = ParseArgs();
            }
            else if (first)
            {
                e.Expression = ParseExpression();
            }
            else
            {
                throw new ParseException("Expressions are only allowed as the first element of a pipeline.");
            }
            return e;
        }

        private List<Arg> ParseArgs()
        {
            List<Arg> args = new List<Arg>();
            while (!AtStatementEnd)
            {
                Arg a = new Arg();
                if (Peek.Kind == TokenKind.Param)
                {
                    Token t = Next();
                    a.Name = t.Text;
                    if (t.Colon)
                    {
                        a.Value = ParseArgValue();
                        a.HasValue = true;
                    }
                }
                else
                {
                    a.Value = ParseArgValue();
                }
                args.Add(a);
            }
            return args;
        }

        private Expr ParseArgValue()
        {
            Expr first = ParseArgPrimary();
            if (Peek.Kind != TokenKind.Comma)
            {
                return first;
            }
            List<Expr> items = new List<Expr> { first };
            while (Peek.Kind == TokenKind.Comma)
            {
                m_Pos++;
                items.Add(ParseArgPrimary());
            }
            return new Expr { Items = items };
        }

        private Expr ParseArgPrimary()
        {
            if (Peek.Kind == TokenKind.Word || Peek.Kind == TokenKind.Param)
            {
                Token t = Next();
                return new Expr { Literal = t.Kind == TokenKind.Param ? m_Text.Substring(t.Start, t.End - t.Start) : t.Text };
            }
            return ParsePrimary();
        }

        private Expr ParseExpression()
        {
            Expr left = ParseComparison();
            while (Peek.Kind == TokenKind.Param && (Is(Peek, "and") || Is(Peek, "or")))
            {
                string op = "-" + Next().Text.ToLowerInvariant();
                left = new Expr { Operator = op, Left = left, Right = ParseComparison() };
            }
            return left;
        }

        private Expr ParseComparison()
        {
            Expr left = ParseArrayExpr();
            if (Peek.Kind == TokenKind.Param && Array.IndexOf(s_Comparisons, "-" + Peek.Text.ToLowerInvariant()) >= 0)
            {
                string op = "-" + Next().Text.ToLowerInvariant();
                return new Expr { Operator = op, Left = left, Right = ParseArrayExpr() };
            }
            return left;
        }

        private Expr ParseArrayExpr()
        {
            Expr first = ParsePrimary();
            if (Peek.Kind != TokenKind.Comma)
            {
                return first;
            }
            List<Expr> items = new List<Expr> { first };
            while (Peek.Kind == TokenKind.Comma)
            {
                m_Pos++;
                items.Add(ParsePrimary());
            }
            return new Expr { Items = items };
        }

        private static bool Is(Token t, string text)
        {
            return string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase);
        }

        private Expr ParsePrimary()
        {
            Token t = Peek;
            switch (t.Kind)
            {
                case TokenKind.Variable:
                    m_Pos++;
                    return new Expr { Variable = t.Text };
                case TokenKind.String:
                case TokenKind.Number:
                    m_Pos++;
                    return new Expr { Literal = t.Value };
                case TokenKind.Word:
                    m_Pos++;
                    return new Expr { Literal = t.Text };
                case TokenKind.LBrace:
                    m_Pos++;
                    int start = t.End;
                    ScriptBlock block = ParseBlock(null, TokenKind.RBrace);
                    Token close = Next();
                    string text = m_Text.Substring(start, close.Start - start);
                    return new Expr { Block = new ScriptBlock(text, block.Params, block.Body) };
                case TokenKind.LParen:
                    m_Pos++;
                    while (Peek.Kind == TokenKind.NewLine) m_Pos++;
                    Expr paren = new Expr { Pipeline = ParsePipeline() };
                    Expect(TokenKind.RParen);
                    return paren;
                case TokenKind.LBracket:
                    string type = ReadTypeName();
                    return new Expr { CastType = type, Left = ParsePrimary() };
                default:
                    throw new ParseException(string.Format("Unexpected token '{0}' at position {1} of the script.", t.Text ?? t.Kind.ToString(), t.Start));
            }
        }

        #endregion
    }

    public class ParseException : RuntimeException
    {
        public ParseException(string message) : base(message)
        {
        }
    }

    internal sealed class ParamDecl
    {
        public string Name;
        public string TypeName;
        public Expr Default;
    }

    internal sealed class Statement
    {
        public string Assign;
        public List<Element> Pipeline;
    }

    /// <summary>
    /// One element of a pipeline: a command with its arguments, an '&amp;' call, or an expression.
    /// </summary>
    internal sealed class Element
    {
        public string CommandName;
        public Expr Target;
        public List<Arg> Args;
        public Expr Expression;
    }

    internal sealed class Arg
    {
        public string Name;
        public bool HasValue;
        public Expr Value;
    }

    /// <summary>
    /// An expression: exactly one group of fields is set.
    /// </summary>
    internal sealed class Expr
    {
        public object Literal;
        public string Variable;
        public ScriptBlock Block;
        public List<Expr> Items;
        public List<Element> Pipeline;
        public string Operator;
        public string CastType;
        public Expr Left;
        public Expr Right;
    }
}
