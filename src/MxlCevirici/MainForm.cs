using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ObleRio.MxlCevirici
{
    /// <summary>MXL Çevirici-nin əsas pəncərəsi: .mxl faylını açır, cədvəlini göstərir və CSV kimi saxlayır.</summary>
    public class MainForm : KyForm
    {
        /// <summary>
        /// Internal so the tests can read its cells. Disallowing added rows keeps the empty new-row
        /// line out of Grid.Rows, so SaveCsv writes only parsed rows.
        /// </summary>
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
            BackgroundColor = Color.White
        };
        /// <summary>
        /// Null until a file opens. Until then the save dialog proposes "cedvel.csv".
        /// </summary>
        private string _path;

        public MainForm() : base("MXL Çevirici",
            "1C .mxl faylının cədvəlini bərpa edir və CSV kimi saxlayır",
            "MXL Çevirici 1C:Enterprise cədvəl faylını (.mxl) açır, içindəki cədvəli bərpa edib göstərir və onu Excel-in açdığı CSV faylı kimi saxlayır.")
        {
            HeaderButtons.Controls.Add(Ky.Btn(".mxl faylını aç", true, (s, e) =>
            {
                using (OpenFileDialog d = new OpenFileDialog { Filter = "1C .mxl faylları (*.mxl)|*.mxl|Bütün fayllar (*.*)|*.*" })
                    if (d.ShowDialog(this) == DialogResult.OK) OpenMxl(d.FileName);
            }));
            HeaderButtons.Controls.Add(Ky.Btn("CSV kimi saxla", false, (s, e) =>
            {
                // ChangeExtension keeps the folder and name, e.g. "qaimə.mxl" becomes "qaimə.csv".
                using (SaveFileDialog d = new SaveFileDialog { Filter = "CSV faylı (*.csv)|*.csv", FileName = Path.ChangeExtension(_path ?? "cedvel", ".csv") })
                    if (d.ShowDialog(this) == DialogResult.OK) SaveCsv(d.FileName);
            }));
            Body.Controls.Add(Grid);
        }

        /// <summary>Faylı MxlParser ilə oxuyur, sətirlərini cədvələ yazır, qeydini status zolağında göstərir.</summary>
        internal void OpenMxl(string path)
        {
            // The whole file is read into memory. Read or parse errors leave this method before
            // the grid is touched.
            var (rows, note) = MxlParser.Parse(File.ReadAllBytes(path));
            Grid.Rows.Clear();
            Grid.Columns.Clear();
            // Column count is the longest row, or 0 for no rows, since Max throws on an empty
            // sequence. Headers are 1-based: "1", "2", …
            for (int i = 0, n = rows.Count == 0 ? 0 : rows.Max(r => r.Length); i < n; i++)
                Grid.Columns.Add("c" + i, (i + 1).ToString());
            // A row shorter than the column count leaves its trailing cells null.
            foreach (string[] r in rows) Grid.Rows.Add(r);
            Grid.AutoResizeColumns();
            // Set only after filling succeeds, so a failed open keeps the previous suggested name.
            _path = path;
            Status = Path.GetFileName(path) + ": " + note;
        }

        /// <summary>
        /// Göstərilən sətirləri BOM-lu UTF-8 CSV kimi yazır: ";" ilə ayrılır (vergüllü onluq ədədlər üçün Excel-in ayırıcısı),
        /// ";", '"' və ya sətir sonu olan xana dırnağa alınır, sətirlər CRLF ilə bitir.
        /// </summary>
        internal void SaveCsv(string path)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataGridViewRow r in Grid.Rows)
                sb.Append(string.Join(";", r.Cells.Cast<DataGridViewCell>().Select(c => Quote(c.Value as string ?? "")))).Append("\r\n");
            // UTF8Encoding(true) writes the EF BB BF mark, so Excel reads Azerbaijani and Cyrillic
            // letters as UTF-8.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(true));
            Status = "CSV saxlanıldı: " + path;
        }

        /// <summary>
        /// Example: Kitab;⏎"Yeni" becomes "Kitab;⏎""Yeni""". "12,50" has no separator, so it stays
        /// unquoted.
        /// </summary>
        private static string Quote(string v) =>
            v.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0 ? v : "\"" + v.Replace("\"", "\"\"") + "\"";
    }
}
