// Stands in for SQL Server (which cannot run here) for the dashboard's SqlServerQueryRunner: runs its T-SQL on SQLite.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

/// <summary>
/// Rewrites the T-SQL that SqlServerQueryRunner and the dashboard's query builders emit into SQLite,
/// runs it, and writes the results as TDS tokens.
/// </summary>
public static class SqliteRunner
{
    const RegexOptions I = RegexOptions.IgnoreCase;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly DateTime DayZero = new(1900, 1, 1);
    static readonly Regex Boundary = new(@"\G(?:(UNION|EXCEPT|INTERSECT)|ORDER\s+BY)\b", I);

    public static void Run(SqliteConnection conn, string sql, List<KeyValuePair<string, object>> parameters, TdsWriter w, bool rpc)
    {
        // SET FMTONLY ON: metadata without rows (SqlClient's schema-only reads); SET PARSEONLY ON: only check the statement.
        bool fmtOnly = Regex.IsMatch(sql, @"\bSET\s+FMTONLY\s+ON\b", I), parseOnly = Regex.IsMatch(sql, @"\bSET\s+PARSEONLY\s+ON\b", I);
        sql = Regex.Replace(sql, @"\bSET\s+(FMTONLY|PARSEONLY)\s+(ON|OFF)\s*;?", "", I);
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        try
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = Rewrite(sql);
            foreach (var p in parameters ?? new())
                cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
            if (parseOnly)
                cmd.Prepare();
            else
            {
                using var reader = cmd.ExecuteReader();
                do
                {
                    if (reader.FieldCount == 0) continue;
                    var rows = new List<object[]>();
                    while (!fmtOnly && reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                    // declared types count only for table columns (those with a base column)
                    var schema = reader.GetSchemaTable().Rows;
                    var columns = Enumerable.Range(0, reader.FieldCount).Select(i =>
                        (reader.GetName(i), Kind(schema[i]["BaseColumnName"] is string ? (string)schema[i]["DataTypeName"] : "", rows.Select(r => r[i]).Where(v => v != null).ToList()))).ToList();
                    var values = rows.Select(row => row.Select((v, i) => ToClr(v, columns[i].Item2)).ToArray()).ToList();
                    w.ColumnMetadata(columns);
                    foreach (var row in values)
                        w.Row(columns, row);
                    w.Done(done, fmtOnly ? (ushort)0x01 : (ushort)0x11, 0xC1, rows.Count); // MORE (| COUNT), SELECT
                } while (reader.NextResult());
                if (reader.RecordsAffected >= 0)
                {
                    FinalDone(w, rpc, 0x10, reader.RecordsAffected);
                    return;
                }
            }
            FinalDone(w, rpc, 0, 0);
        }
        catch (Exception e)
        {
            w.Error(e.Message);
            FinalDone(w, rpc, 0x02, 0);
        }
    }

    static void FinalDone(TdsWriter w, bool rpc, ushort status, long count)
    {
        if (rpc)
        {
            if (status != 0x02) w.Done(0xFF, status, 0, count);
            w.ReturnStatus(0);
            w.Done(0xFE, (ushort)(status & 0x02), 0, 0);
        }
        else
            w.Done(0xFD, status, 0, count);
    }

    /// <summary>SQL Server type of a column: from the SQLite declared type where the column is a table column, else from its values.</summary>
    static ColumnKind Kind(string declared, List<object> values)
    {
        string d = declared.ToUpperInvariant();
        bool ints = values.All(v => v is long), numbers = values.All(v => v is long or double), fitsInt = values.All(v => v is long n && n is >= int.MinValue and <= int.MaxValue);
        // nvarchar(4000) unless a value is longer, then nvarchar(max)
        var text = values.Any(v => Convert.ToString(v, Inv).Length > 4000) ? ColumnKind.NVarCharMax : ColumnKind.NVarChar;
        if (Regex.IsMatch(d, "CHAR|CLOB|TEXT")) return text;
        if (Regex.IsMatch(d, "DATE|TIME") && values.All(v => v is string s && DateTime.TryParse(s, Inv, DateTimeStyles.None, out _))) return ColumnKind.DateTime2;
        if (Regex.IsMatch(d, "BOOL|BIT") && values.All(v => v is 0L or 1L)) return ColumnKind.Bit;
        if (d.Contains("INT") && ints) return fitsInt && !d.Contains("BIG") ? ColumnKind.Int : ColumnKind.BigInt;
        if (Regex.IsMatch(d, "REAL|FLOA|DOUB|DEC|NUM|MONEY") && numbers) return ColumnKind.Float;
        if (values.Count > 0 && ints) return fitsInt ? ColumnKind.Int : ColumnKind.BigInt;
        if (values.Count > 0 && numbers) return ColumnKind.Float;
        return text;
    }

    static object ToClr(object v, ColumnKind kind) => v == null ? null : kind switch
    {
        ColumnKind.Int => (int)(long)v,
        ColumnKind.BigInt => (long)v,
        ColumnKind.Float => Convert.ToDouble(v, Inv),
        ColumnKind.Bit => (long)v != 0,
        ColumnKind.DateTime2 => DateTime.Parse((string)v, Inv),
        _ => Convert.ToString(v, Inv),
    };

    /// <summary>
    /// T-SQL to SQLite, only for what the dashboard emits: N'' literals, SELECT TOP n, OFFSET/FETCH,
    /// the date part argument of DATEPART/DATEDIFF/DATEADD, the type argument of CONVERT, CAST(x AS date).
    /// String literals and quoted names are set aside first, so their text is never rewritten.
    /// </summary>
    public static string Rewrite(string sql)
    {
        var quoted = new List<string>();
        sql = Regex.Replace(sql, @"(?<![\w$#@])N(?=')|'(?:[^']|'')*'|""(?:[^""]|"""")*""|\[[^\]]*\]", m =>
        {
            if (m.Value == "N") return "";
            quoted.Add(m.Value);
            return "\u0001" + (quoted.Count - 1) + "\u0002";
        });
        sql = Regex.Replace(sql, @"\bOFFSET\s+(@?\w+)\s+ROWS?\s+FETCH\s+(?:NEXT|FIRST)\s+(@?\w+)\s+ROWS?\s+ONLY\b", "LIMIT $2 OFFSET $1", I);
        sql = Regex.Replace(sql, @"\b(DATEPART|DATEDIFF|DATEADD|CONVERT)\s*\(\s*(\w+)\s*,", "$1('$2',", I);
        foreach (Match m in Regex.Matches(sql, @"\bCAST\s*\(", I).Reverse())
        {
            int end = CloseOf(sql, m.Index + m.Length);
            var inner = Regex.Match(sql[(m.Index + m.Length)..end], @"^(.*)\s+AS\s+DATE\s*$", I | RegexOptions.Singleline);
            if (inner.Success) sql = sql[..m.Index] + "CONVERT('date', " + inner.Groups[1].Value + ")" + sql[(end + 1)..];
        }
        foreach (Match m in Regex.Matches(sql, @"\bSELECT\s+TOP\s+(\d+)\s", I).Reverse())
            sql = sql[..m.Index] + Top(sql[(m.Index + m.Length)..], m.Groups[1].Value, Regex.IsMatch(sql[..m.Index], @"\b(UNION(\s+ALL)?|EXCEPT|INTERSECT)\s*$", I));
        return Regex.Replace(sql, "\u0001(\\d+)\u0002", m => quoted[int.Parse(m.Groups[1].Value)]);
    }

    /// <summary>Index of the ')' that closes the parenthesis opened just before start, or the text's end.</summary>
    static int CloseOf(string sql, int start)
    {
        for (int i = start, depth = 0; i < sql.Length; i++)
            if (sql[i] == '(') depth++;
            else if (sql[i] == ')' && depth-- == 0) return i;
        return sql.Length;
    }

    /// <summary>
    /// rest follows "SELECT TOP n": the select ends at its closing parenthesis, ';' or the end, where LIMIT n goes.
    /// An arm of UNION/EXCEPT/INTERSECT is wrapped, since SQLite allows LIMIT only after the whole compound.
    /// </summary>
    static string Top(string rest, string n, bool afterSetOperator)
    {
        int end = 0;
        bool arm = afterSetOperator;
        for (int depth = 0; end < rest.Length; end++)
        {
            char c = rest[end];
            if (c == '(') depth++;
            else if (c == ')' && depth-- == 0) break;
            else if (depth == 0 && c == ';') break;
            else if (depth == 0 && (end == 0 || !char.IsLetterOrDigit(rest[end - 1]) && rest[end - 1] != '_')
                && Boundary.Match(rest, end) is { Success: true } k
                && (k.Groups[1].Success || afterSetOperator))
            {
                arm = true;
                break;
            }
        }
        return arm
            ? $"SELECT * FROM (SELECT {rest[..end]} LIMIT {n}) {rest[end..]}"
            : $"SELECT {rest[..end]} LIMIT {n}{rest[end..]}";
    }

    /// <summary>DATEPART, DATEDIFF, DATEADD, FORMAT and CONVERT as the dashboard's T-SQL uses them.</summary>
    public static void RegisterFunctions(SqliteConnection conn)
    {
        conn.CreateFunction<string, object, object>("DATEPART", (part, d) => ToDate(d) is DateTime t ? Part(part) switch
        {
            "year" => t.Year, "month" => t.Month, "day" => t.Day, "hour" => t.Hour,
            _ => throw new NotSupportedException($"DATEPART {part} is not supported.")
        } : null, true);
        conn.CreateFunction<string, object, object, object>("DATEDIFF", (part, a, b) => ToDate(a) is DateTime x && ToDate(b) is DateTime y ? Part(part) switch
        {
            "month" => (y.Year * 12L + y.Month) - (x.Year * 12L + x.Month),
            "day" => (y.Date - x.Date).Days,
            // week boundaries crossed, weeks starting on Sunday (day 0 of DateTime is a Monday)
            "week" => (y.Date.Ticks / TimeSpan.TicksPerDay + 1) / 7 - (x.Date.Ticks / TimeSpan.TicksPerDay + 1) / 7,
            _ => throw new NotSupportedException($"DATEDIFF {part} is not supported.")
        } : null, true);
        conn.CreateFunction<string, object, object, object>("DATEADD", (part, n, d) => ToDate(d) is DateTime t ? Text(Part(part) switch
        {
            "month" => t.AddMonths(Convert.ToInt32(n, Inv)),
            "day" => t.AddDays(Convert.ToInt32(n, Inv)),
            _ => throw new NotSupportedException($"DATEADD {part} is not supported.")
        }) : null, true);
        conn.CreateFunction<object, string, object>("FORMAT", (v, format) => v switch
        {
            null => null,
            long n => n.ToString(format, Inv),
            double n => n.ToString(format, Inv),
            _ => throw new NotSupportedException("FORMAT takes a number here.")
        }, true);
        conn.CreateFunction<string, object, object>("CONVERT", (type, v) => ConvertTo(type, v), true);
        conn.CreateFunction<string, object, object, object>("CONVERT", (type, v, style) => ConvertTo(type, v), true);
    }

    static object ConvertTo(string type, object v) => ToDate(v) is not DateTime t ? null : type.ToLowerInvariant() switch
    {
        "date" => t.ToString("yyyy-MM-dd", Inv),
        "datetime" => Text(t),
        _ => throw new NotSupportedException($"CONVERT to {type} is not supported.")
    };

    static string Part(string part) => part.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year",
        "month" or "mm" or "m" => "month",
        "day" or "dd" or "d" => "day",
        "hour" or "hh" => "hour",
        "week" or "wk" or "ww" => "week",
        _ => part
    };

    /// <summary>A date value as SQL Server reads one: a number counts days from 1900-01-01, text is parsed.</summary>
    static DateTime? ToDate(object v) => v switch
    {
        null => null,
        long n => DayZero.AddDays(n),
        double n => DayZero.AddDays(n),
        string s => DateTime.Parse(s, Inv),
        _ => throw new NotSupportedException("Conversion failed when converting date and/or time.")
    };

    static string Text(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", Inv);
}
