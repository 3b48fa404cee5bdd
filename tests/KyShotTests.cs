using System.Diagnostics;
using System.Drawing;
using System.IO;
using ObleRio.MxlCevirici;
using Xunit;

public class KyShotTests
{
    [Fact]
    public void KyShotWritesWindowPngAndExits()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        string png = Path.Combine(dir, "shot.png");
        // Both paths are quoted so spaces in the temp folder survive as single arguments.
        ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" \"--kyshot=" + png + "\"") { UseShellExecute = false };
        using (Process p = Process.Start(psi))
        {
            // A hung process is killed before the assert so it does not outlive the test.
            bool exited = p.WaitForExit(60000);
            if (!exited) p.Kill();
            Assert.True(exited);
        }
        using (Bitmap shot = new Bitmap(png))
            Assert.Equal(new Size(1200, 780), shot.Size);
        Directory.Delete(dir, true);
    }
}
