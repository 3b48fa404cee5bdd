/*
 * Recovers table rows from the bytes of a 1C .mxl file. Parse decodes the bytes and, if the first
 * 2000 characters hold too many control characters, treats the file as binary and falls back to
 * ExtractText. Otherwise BuildTree turns the brace-and-comma text into nested lists and strings,
 * FindRows picks the largest sibling group of string-only lists, and Normalize drops a numeric
 * leading column and pads rows to equal width. Each path returns the rows with a note that names
 * the encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObleRio.MxlCevirici
{
    /// <summary>1C .mxl faylı — mətn-serializasiyanın (mötərizə ağacının) təhlili; ikili (binary) fayl üçün yedək ("fallback") yolu.</summary>
    internal static class MxlParser
    {
        public static (List<string[]> rows, string note) Parse(byte[] data)
        {
            string raw = Decode(data, out string enc);
            // Counts control characters other than 9–13 (tab through carriage return). More than
            // 40 of them in the first 2000 characters marks the data as binary.
            int bad = raw.Take(2000).Count(c => c < 9 || (c > 13 && c < 32));
            if (raw.Length == 0 || bad > 40)
                return (ExtractText(data), $"Bu .mxl ikili (binary) formatdadır — tam layout bərpa oluna bilmədi. Oxuna bilən mətn parçaları çıxarıldı ({enc}).");
            var tree = BuildTree(raw);
            var rows = FindRows(tree);
            // This fallback takes text runs from the already decoded string instead of rereading
            // the bytes as UTF-16.
            if (rows.Count == 0)
                return (ExtractText(data, raw), $"Cədvəl strukturu tanınmadı — mətn hücrələri çıxarıldı ({enc}).");
            Normalize(rows);
            return (rows, $"{rows.Count} sətir bərpa edildi (mətn serializasiyası, {enc}).");
        }

        /// <summary>
        /// A byte order mark is checked first and skipped. Without one, if more than 15 of the
        /// first 20 odd-indexed bytes are zero, the data is read as UTF-16 LE, since ASCII text in
        /// that encoding has zero high bytes. Next, strict UTF-8 is tried, which throws on invalid
        /// sequences. Windows-1251 comes after that, and lenient UTF-8 is the last fallback if that
        /// code page cannot be obtained.
        /// </summary>
        private static string Decode(byte[] d, out string name)
        {
            if (d.Length >= 2 && d[0] == 0xFF && d[1] == 0xFE) { name = "UTF-16 LE"; return Encoding.Unicode.GetString(d, 2, d.Length - 2); }
            if (d.Length >= 2 && d[0] == 0xFE && d[1] == 0xFF) { name = "UTF-16 BE"; return Encoding.BigEndianUnicode.GetString(d, 2, d.Length - 2); }
            if (d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF) { name = "UTF-8"; return Encoding.UTF8.GetString(d, 3, d.Length - 3); }
            if (d.Length > 20 && d.Where((b, i) => i % 2 == 1).Take(20).Count(b => b == 0) > 15)
            { name = "UTF-16 LE"; return Encoding.Unicode.GetString(d); }
            try { name = "UTF-8"; return new UTF8Encoding(false, true).GetString(d); }
            catch { name = "Windows-1251"; try { return Encoding.GetEncoding(1251).GetString(d); } catch { return Encoding.UTF8.GetString(d); } }
        }

        // V8 serializasiya bloku: { ... } içində vergüllə ayrılmış elementlər; "" -> boş sətir, {..} -> alt blok
        private static object BuildTree(string t)
        {
            int i = 0;
            // Recursive descent over the shared index i. A brace starts a list, a quote starts a
            // string in which a doubled quote stands for one quote, and anything else is a bare
            // token read up to a comma or brace and then trimmed. For example, {"a""b",12,{}}
            // becomes a list of a"b, 12 and an empty list.
            object Parse()
            {
                SkipWs();
                if (i >= t.Length) return "";
                if (t[i] == '{')
                {
                    i++;
                    List<object> list = new List<object>();
                    SkipWs();
                    while (i < t.Length && t[i] != '}')
                    {
                        list.Add(Parse());
                        SkipWs();
                        // A comma is consumed when present, and ",," yields an empty-string item
                        // because a bare token can be zero characters long.
                        if (i < t.Length && t[i] == ',') { i++; SkipWs(); }
                    }
                    // Consumes the closing brace when there is one. At the end of the text, an
                    // unclosed list simply ends.
                    if (i < t.Length) i++;
                    return list;
                }
                if (t[i] == '"')
                {
                    i++;
                    StringBuilder sb = new StringBuilder();
                    while (i < t.Length)
                    {
                        if (t[i] == '"') { if (i + 1 < t.Length && t[i + 1] == '"') { sb.Append('"'); i += 2; continue; } i++; break; }
                        sb.Append(t[i]); i++;
                    }
                    return sb.ToString();
                }
                int s = i;
                while (i < t.Length && t[i] != ',' && t[i] != '}' && t[i] != '{') i++;
                return t.Substring(s, i - s).Trim();
            }
            void SkipWs() { while (i < t.Length && (t[i] == ' ' || t[i] == '\r' || t[i] == '\n' || t[i] == '\t')) i++; }
            // Only the first top-level value is parsed, and any text after it is ignored.
            return Parse();
        }

        // Cədvəl sətri = yalnız mətnlərdən ibarət, ən azı bir rəqəm olmayan mətni olan massiv; eyni valideyndəki ən böyük qrup seçilir
        private static List<string[]> FindRows(object tree)
        {
            // Keyed by the parent list's reference, so the qualifying children of each parent form
            // their own group.
            Dictionary<List<object>, List<List<object>>> groups = new Dictionary<List<object>, List<List<object>>>();
            void Walk(object node, List<object> parent)
            {
                if (!(node is List<object> l)) return;
                // A row candidate holds only strings, at least one of them non-empty and not
                // numeric. For example, {"1","Ad"} qualifies but {"1","2"} does not.
                bool leaf = l.Count > 0 && l.All(s => s is string);
                bool hasTxt = l.Any(t => t is string s && s.Length > 0 && !IsNum(s));
                // The parent != null check excludes the root list itself.
                if (leaf && hasTxt && parent != null)
                {
                    if (!groups.TryGetValue(parent, out List<List<object>> g)) { g = new List<List<object>>(); groups[parent] = g; }
                    g.Add(l);
                }
                foreach (object c in l) Walk(c, l);
            }
            Walk(tree, null);
            // The group with the most rows is taken as the table. If there are no groups, the
            // result is an empty list.
            List<List<object>> best = groups.Values.OrderByDescending(g => g.Count).FirstOrDefault();
            List<string[]> rows = new List<string[]>();
            if (best != null) foreach (List<object> r in best) rows.Add(r.Select(x => x as string ?? "").ToArray());
            return rows;
        }

        /// <summary>Bütün sətirlər rəqəmlə başlayırsa ilk sütunu atır, sonra sətirləri boş xanalarla eyni enə çatdırır.</summary>
        private static void Normalize(List<string[]> rows)
        {
            // Example: rows {"1","A"} and {"2","B","C"} all start with a number, so they become
            // {"A"} and {"B","C"}, and padding then turns the first into {"A",""}.
            if (rows.Count > 0 && rows.All(r => r.Length > 1 && IsNum(r[0])))
                for (int i = 0; i < rows.Count; i++) rows[i] = rows[i].Skip(1).ToArray();
            // Max throws on an empty list, but Parse calls this method only when rows is
            // non-empty.
            int mx = rows.Max(r => r.Length);
            for (int i = 0; i < rows.Count; i++)
                if (rows[i].Length < mx) { string[] x = new string[mx]; Array.Copy(rows[i], x, rows[i].Length); for (int k = rows[i].Length; k < mx; k++) x[k] = ""; rows[i] = x; }
        }

        /// <summary>
        /// Accepts digits, dots and minus signs in any order, such as "12.5", "-3" or "1-2". The
        /// empty string is not numeric.
        /// </summary>
        private static bool IsNum(string s) => s.Length > 0 && s.All(c => char.IsDigit(c) || c == '.' || c == '-');

        // Yedək: oxuna bilən mətn parçalarını çıxarır (ən çox 500); mətn verilməyibsə, fayl UTF-16 kimi oxunur
        private static List<string[]> ExtractText(byte[] d, string t = null)
        {
            List<string[]> r = new List<string[]>();
            // Without decoded text (the binary case) the bytes are read as UTF-16 LE; runs of at
            // least 2 printable characters, ended by a control character or U+FFFD, each become
            // one row.
            if (t == null) try { t = Encoding.Unicode.GetString(d); } catch { t = Encoding.UTF8.GetString(d); }
            StringBuilder cur = new StringBuilder();
            foreach (char c in t)
            {
                // Any character from 32 upward except U+FFFD continues the current run, including
                // non-Latin letters.
                if (c >= 32 && c != 0xFFFD) { cur.Append(c); continue; }
                if (cur.Length >= 2) r.Add(new[] { cur.ToString() });
                cur.Clear();
            }
            // Keeps a run that reaches the end of the text without a terminating character.
            if (cur.Length >= 2) r.Add(new[] { cur.ToString() });
            return r.Take(500).ToList();
        }
    }
}
