using System.Linq;
using System.Text;
using ObleRio.MxlCevirici;
using Xunit;

public class MxlParserTests
{
    /// <summary>
    /// GetBytes adds no BOM, so these inputs test decoding without a mark.
    /// </summary>
    private static string[][] Rows(string text, out string note)
    {
        var (rows, n) = MxlParser.Parse(Encoding.UTF8.GetBytes(text));
        note = n;
        return rows.ToArray();
    }

    [Theory]
    [InlineData("UTF-16 LE")]
    [InlineData("UTF-16 BE")]
    [InlineData("UTF-8")]
    [InlineData("UTF-16 LE without BOM")]
    [InlineData("Windows-1251")]
    public void DecodesEachEncoding(string encoding)
    {
        // Cyrillic cells make each encoding's bytes differ, so a wrong decoding shows up in the
        // rows.
        const string text = "{{\"Ad\",\"Baki\"},{\"Город\",\"Москва\"}}";
        byte[] data;
        switch (encoding)
        {
            case "UTF-16 LE": data = new byte[] { 0xFF, 0xFE }.Concat(Encoding.Unicode.GetBytes(text)).ToArray(); break;
            case "UTF-16 BE": data = new byte[] { 0xFE, 0xFF }.Concat(Encoding.BigEndianUnicode.GetBytes(text)).ToArray(); break;
            case "UTF-8": data = new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes(text)).ToArray(); break;
            // Without a BOM the note must still name UTF-16 LE.
            case "UTF-16 LE without BOM": data = Encoding.Unicode.GetBytes(text); encoding = "UTF-16 LE"; break;
            default: data = Encoding.GetEncoding(1251).GetBytes(text); break;
        }
        var (rows, note) = MxlParser.Parse(data);
        Assert.Equal(new[] { new[] { "Ad", "Baki" }, new[] { "Город", "Москва" } }, rows.ToArray());
        Assert.EndsWith("(mətn serializasiyası, " + encoding + ").", note);
    }

    [Fact]
    public void ReadsDoubledQuotesAndChoosesTheLargestGroup()
    {
        // Only the two-row group is returned, not the one-row group before it. "" inside a string
        // reads as one quote.
        Assert.Equal(new[] { new[] { "a \"b\"", "c" }, new[] { "d", "e" } },
            Rows("{{{\"x\",\"y\"}},{{\"a \"\"b\"\"\",\"c\"},{\"d\",\"e\"}}}", out _));
    }

    [Fact]
    public void DropsIndexColumnOnlyWhenEveryRowHasOneAndPadsShortRows()
    {
        // Row "b","c" does not start with an index, so in the second case nothing is dropped.
        Assert.Equal(new[] { new[] { "a", "b" }, new[] { "c", "" } }, Rows("{{\"1\",\"a\",\"b\"},{\"2\",\"c\"}}", out _));
        Assert.Equal(new[] { new[] { "1", "a" }, new[] { "b", "c" } }, Rows("{{\"1\",\"a\"},{\"b\",\"c\"}}", out _));
    }

    [Fact]
    public void FallsBackToReadableTextForBinaryNoRowGroupAndEmptyFiles()
    {
        // Control bytes whose UTF-16 LE reading holds no run of two printable characters, then UTF-16 LE text.
        byte[] binary = Enumerable.Repeat(new byte[] { 0, 1, 1, 0 }, 25).SelectMany(b => b)
            .Concat(Encoding.Unicode.GetBytes("Hesab-faktura")).ToArray();
        // Binary input yields its readable text as a single one-cell row.
        var (rows, note) = MxlParser.Parse(binary);
        Assert.Equal(new[] { new[] { "Hesab-faktura" } }, rows.ToArray());
        Assert.Contains("ikili (binary)", note);

        // Braces with no quoted strings form no row group, so the whole text comes back as one
        // cell.
        Assert.Equal(new[] { new[] { "{1,2,{3,4}}" } }, Rows("{1,2,{3,4}}", out note));
        Assert.StartsWith("Cədvəl strukturu tanınmadı", note);

        (rows, note) = MxlParser.Parse(new byte[0]);
        // Empty input gives no rows but is still labelled binary.
        Assert.Empty(rows);
        Assert.Contains("ikili (binary)", note);
    }
}
