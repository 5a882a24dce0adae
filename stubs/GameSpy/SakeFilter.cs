// Part of the local GameSpy stand-in server: the Sake filter language the game sends (column OP value with = != <> < > <= >= like, and/or, parentheses; values compared by the column's type, a missing date matching nothing).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Gamespy.Common;

namespace Gamespy
{
	internal class SakeFilter
	{
		readonly List<string> _tokens;
		readonly Dictionary<string, FieldType> _columns;
		int _pos;

		SakeFilter(List<string> tokens, Dictionary<string, FieldType> columns)
		{
			_tokens = tokens;
			_columns = columns;
		}

		// Throws FormatException when the filter is not valid for the table.
		public static Func<Dictionary<string, string>, bool> Parse(string filter, Dictionary<string, FieldType> columns)
		{
			if (string.IsNullOrWhiteSpace(filter))
				return row => true;
			SakeFilter parser = new SakeFilter(Tokenize(filter), columns);
			Func<Dictionary<string, string>, bool> test = parser.Or();
			if (parser._pos != parser._tokens.Count)
				throw new FormatException("unexpected " + parser._tokens[parser._pos]);
			return test;
		}

		static List<string> Tokenize(string text)
		{
			List<string> tokens = new List<string>();
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else if (c == '\'')
				{
					StringBuilder literal = new StringBuilder("'");
					i++;
					while (true)
					{
						if (i >= text.Length)
							throw new FormatException("unclosed quote");
						if (text[i] == '\'' && i + 1 < text.Length && text[i + 1] == '\'')
						{
							literal.Append('\'');
							i += 2;
						}
						else if (text[i] == '\'')
						{
							i++;
							break;
						}
						else
						{
							literal.Append(text[i++]);
						}
					}
					tokens.Add(literal.ToString());
				}
				else if ("()".IndexOf(c) >= 0)
				{
					tokens.Add(c.ToString());
					i++;
				}
				else if ("=!<>".IndexOf(c) >= 0)
				{
					int start = i++;
					if (i < text.Length && (text[i] == '=' || (c == '<' && text[i] == '>')))
						i++;
					tokens.Add(text.Substring(start, i - start));
				}
				else
				{
					int start = i;
					while (i < text.Length && !char.IsWhiteSpace(text[i]) && "()=!<>'".IndexOf(text[i]) < 0)
						i++;
					tokens.Add(text.Substring(start, i - start));
				}
			}
			return tokens;
		}

		string Next()
		{
			if (_pos >= _tokens.Count)
				throw new FormatException("filter ends too early");
			return _tokens[_pos++];
		}

		bool Accept(string word)
		{
			if (_pos < _tokens.Count && string.Equals(_tokens[_pos], word, StringComparison.OrdinalIgnoreCase))
			{
				_pos++;
				return true;
			}
			return false;
		}

		Func<Dictionary<string, string>, bool> Or()
		{
			Func<Dictionary<string, string>, bool> test = And();
			while (Accept("or"))
			{
				Func<Dictionary<string, string>, bool> left = test, right = And();
				test = row => left(row) || right(row);
			}
			return test;
		}

		Func<Dictionary<string, string>, bool> And()
		{
			Func<Dictionary<string, string>, bool> test = Factor();
			while (Accept("and"))
			{
				Func<Dictionary<string, string>, bool> left = test, right = Factor();
				test = row => left(row) && right(row);
			}
			return test;
		}

		Func<Dictionary<string, string>, bool> Factor()
		{
			if (Accept("("))
			{
				Func<Dictionary<string, string>, bool> inner = Or();
				if (!Accept(")"))
					throw new FormatException("missing )");
				return inner;
			}
			return Comparison();
		}

		Func<Dictionary<string, string>, bool> Comparison()
		{
			string column = Next();
			FieldType type;
			if (!_columns.TryGetValue(column, out type))
				throw new FormatException("no column " + column);
			string op = Next().ToLowerInvariant();
			string token = Next();
			string text = token.StartsWith("'") ? token.Substring(1) : token;
			if (op == "like")
			{
				Regex pattern = new Regex("^" + Regex.Escape(text).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				return row => pattern.IsMatch(Convert.ToString(SakeSchema.Value(type, Stored(row, column))) ?? string.Empty);
			}
			IComparable value = SakeSchema.Literal(type, text);
			Func<int, bool> holds;
			switch (op)
			{
				case "=": holds = c => c == 0; break;
				case "!=": case "<>": holds = c => c != 0; break;
				case "<": holds = c => c < 0; break;
				case ">": holds = c => c > 0; break;
				case "<=": holds = c => c <= 0; break;
				case ">=": holds = c => c >= 0; break;
				default: throw new FormatException("unknown operator " + op);
			}
			return row =>
			{
				IComparable stored = SakeSchema.Value(type, Stored(row, column));
				return stored != null && holds(SakeSchema.Compare(stored, value));
			};
		}

		static string Stored(Dictionary<string, string> row, string column)
		{
			string value;
			return row.TryGetValue(column, out value) ? value : null;
		}
	}
}
