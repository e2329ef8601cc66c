// Stand-in for the app's server: evaluates the query text the search pages build (SearchPage.RunQuery),
// e.g. "(((bail):Headnote AND ('NOT'):Headnote AND (murder):Headnote  And (1950<=Year<=2025) ) AND
// (Criminal ):Subject) AND ('CALCUTTA'):Court ", "(BS1001):Record", "(Saha):Parties".
// A clause "(values):Field" holds alternatives (words, or 'quoted phrases'); AND, OR and NOT join
// clauses from left to right (an operator with no clause after it makes the query malformed: a 400
// reply), a quoted ('NOT') clause negates the clause after it, and the app's $name$ codes are decoded first.
using System.Text.RegularExpressions;

namespace JalvaNoServer;

internal sealed class CplQuery
{
    /// <summary>The codes ConvertSpecialCharToLFCode writes for characters that would break a query.</summary>
    static readonly Dictionary<string, string> s_Codes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["apos"] = "'", ["quot"] = "\"", ["amp"] = "&", ["hash"] = "#", ["percent"] = "%",
        ["plus"] = "+", ["quest"] = "?", ["slash"] = "/", ["bslash"] = "\\"
    };
    static readonly Regex s_YearRange = new(@"^\s*(\d+)\s*<=\s*Year\s*<=\s*(\d+)\s*$", RegexOptions.IgnoreCase);

    readonly string m_Text;
    int m_Pos;
    readonly List<Regex> m_Words = [];
    Func<Judgment, bool> m_Test = _ => true;

    CplQuery(string text) => m_Text = text;

    public static CplQuery Parse(string query)
    {
        string text = Regex.Replace(query, @"\$(\w+)\$", m => s_Codes.GetValueOrDefault(m.Groups[1].Value, m.Value));
        CplQuery q = new(text);
        q.m_Test = q.ParseExpression(text.Length, true);
        return q;
    }

    public bool Matches(Judgment j) => m_Test(j);

    /// <summary>How often the wanted headnote words occur, for the relevance sort.</summary>
    public int Relevance(Judgment j) => m_Words.Sum(r => r.Matches(j.Headnote).Count);

    Func<Judgment, bool> ParseExpression(int end, bool positive)
    {
        Func<Judgment, bool>? result = null;
        string op = "AND";
        bool negateNext = false, joining = false;
        while (true)
        {
            while (m_Pos < end && char.IsWhiteSpace(m_Text[m_Pos])) m_Pos++;
            if (m_Pos >= end)
                break;
            Func<Judgment, bool>? operand;
            bool wanted = positive ^ (op == "NOT") ^ negateNext;
            if (m_Text[m_Pos] == '(')
            {
                operand = ParseParenthesis(end, wanted);
            }
            else
            {
                int start = m_Pos;
                while (m_Pos < end && !char.IsWhiteSpace(m_Text[m_Pos]) && m_Text[m_Pos] != '(') m_Pos++;
                string word = m_Text[start..m_Pos];
                if (word.ToUpperInvariant() is "AND" or "OR" or "NOT")
                {
                    if (joining)
                        throw new FormatException("Two operators in a row: " + m_Text);
                    joining = true;
                    op = word.ToUpperInvariant();
                    continue;
                }
                operand = Term([word], "Headnote", wanted);
            }
            joining = false;
            if (operand == null)
            {
                negateNext = !negateNext;   // a ('NOT') clause
                continue;
            }
            if (negateNext)
            {
                Func<Judgment, bool> inner = operand;
                operand = j => !inner(j);
                negateNext = false;
            }
            Func<Judgment, bool>? left = result;
            Func<Judgment, bool> right = operand;
            result = left == null ? (op == "NOT" ? j => !right(j) : right)
                : op switch
                {
                    "OR" => j => left(j) || right(j),
                    "NOT" => j => left(j) && !right(j),
                    _ => j => left(j) && right(j)
                };
            op = "AND";
        }
        if (joining)
            throw new FormatException("An operator ends the query: " + m_Text);
        return result ?? (_ => true);
    }

    /// <summary>"(...)" followed by ":Field" is a clause, "(lo<=Year<=hi)" a year range, anything else a group.
    /// Returns null for the ('NOT') marker.</summary>
    Func<Judgment, bool>? ParseParenthesis(int end, bool positive)
    {
        int open = m_Pos, depth = 0, close = -1;
        for (int i = open; i < end && close < 0; i++)
        {
            if (m_Text[i] == '(') depth++;
            else if (m_Text[i] == ')' && --depth == 0) close = i;
        }
        if (close < 0)
            close = end;
        string inner = m_Text[(open + 1)..close];
        m_Pos = Math.Min(close + 1, end);

        Match field = Regex.Match(m_Text[m_Pos..end], @"^:(\w+)");
        if (field.Success)
        {
            m_Pos += field.Length;
            List<(string Value, bool Quoted)> values = Values(inner);
            if (values is [{ Value: "NOT", Quoted: true }])
                return null;
            return Term(values.Select(v => v.Value).ToList(), field.Groups[1].Value, positive);
        }
        Match years = s_YearRange.Match(inner);
        if (years.Success)
        {
            int lo = int.Parse(years.Groups[1].Value), hi = int.Parse(years.Groups[2].Value);
            return j => j.Year >= lo && j.Year <= hi;
        }
        int after = m_Pos;
        m_Pos = open + 1;
        Func<Judgment, bool> group = ParseExpression(close, positive);
        m_Pos = after;
        return group;
    }

    /// <summary>Space-separated alternatives; a value in single quotes may hold spaces.</summary>
    static List<(string, bool)> Values(string inner)
    {
        List<(string, bool)> values = [];
        int i = 0;
        while (i < inner.Length)
        {
            if (char.IsWhiteSpace(inner[i])) { i++; continue; }
            if (inner[i] == '\'')
            {
                int closing = inner.IndexOf('\'', i + 1);
                if (closing < 0) closing = inner.Length;
                values.Add((inner[(i + 1)..closing], true));
                i = closing + 1;
            }
            else
            {
                int start = i;
                while (i < inner.Length && !char.IsWhiteSpace(inner[i])) i++;
                values.Add((inner[start..i], false));
            }
        }
        return values;
    }

    /// <summary>True when the judgment's field matches any of the values (no values: no condition).</summary>
    Func<Judgment, bool> Term(List<string> values, string fieldName, bool positive)
    {
        values = values.Where(v => v.Trim() != "").Select(v => v.Trim()).ToList();
        if (values.Count == 0)
            return _ => true;
        Func<Judgment, string, bool> test;
        switch (fieldName.ToLowerInvariant())
        {
            case "headnote":
                List<Regex> words = values.Select(WordPattern).ToList();
                if (positive)
                    m_Words.AddRange(words);
                return j => words.Any(r => r.IsMatch(j.Headnote));
            case "subject": test = (j, v) => j.Subject.Equals(v, StringComparison.OrdinalIgnoreCase); break;
            case "court": test = (j, v) => j.Court.Contains(v, StringComparison.OrdinalIgnoreCase); break;
            case "parties": test = (j, v) => j.Parties.Contains(v, StringComparison.OrdinalIgnoreCase); break;
            case "judge": test = (j, v) => j.Judge.Contains(v, StringComparison.OrdinalIgnoreCase); break;
            case "year": test = (j, v) => j.Year.ToString() == v; break;
            case "record": test = (j, v) => v.Equals("BS" + j.Id, StringComparison.OrdinalIgnoreCase); break;
            default: test = (_, _) => false; break;
        }
        return j => values.Any(v => test(j, v));
    }

    /// <summary>A whole word or phrase, any case; a trailing '*' matches any ending.</summary>
    static Regex WordPattern(string word)
    {
        bool prefix = word.EndsWith('*');
        string body = Regex.Escape(word.TrimEnd('*'));
        return new Regex(@"(?<!\w)" + body + (prefix ? @"\w*" : @"(?!\w)"), RegexOptions.IgnoreCase);
    }
}
