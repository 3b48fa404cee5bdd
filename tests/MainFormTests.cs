using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ObleRio.MxlCevirici;
using Xunit;

public class MainFormTests
{
    [Fact]
    public void OpensTextMxlIntoGridAndSavesItAsCsv()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        string mxl = Path.Combine(dir, "qaimə.mxl"), csv = Path.Combine(dir, "qaimə.csv");
        // Every row starts with an index, so the parser drops that column. Row 3 has one value and
        // is padded with "". The doubled quotes decode to single ones.
        File.WriteAllText(mxl, "{\"#\",{{\"1\",\"Məhsul\",\"Qiymət\"},\n{\"2\",\"Kitab;\n\"\"Yeni\"\"\",\"12,50\"},{\"3\",\"Qələm\"}}}", new UTF8Encoding(true));
        using (MainForm f = new MainForm())
        {
            f.OpenMxl(mxl);
            // Cells are read row by row: 3 rows × 2 columns.
            Assert.Equal(new[] { "Məhsul", "Qiymət", "Kitab;\n\"Yeni\"", "12,50", "Qələm", "" },
                f.Grid.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value)).ToArray());
            Assert.Equal(2, f.Grid.ColumnCount);
            Assert.Equal("qaimə.mxl: 3 sətir bərpa edildi (mətn serializasiyası, UTF-8).", f.Status);

            f.SaveCsv(csv);
            // BOM first. The cell holding ";", a newline and quotes is quoted with doubled quotes.
            // "12,50" stays bare. The empty padded cell leaves a trailing ";".
            byte[] expected = new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes(
                "Məhsul;Qiymət\r\n\"Kitab;\n\"\"Yeni\"\"\";12,50\r\nQələm;\r\n")).ToArray();
            Assert.Equal(expected, File.ReadAllBytes(csv));
            Assert.Contains(csv, f.Status);
        }
        Directory.Delete(dir, true);
    }
}
