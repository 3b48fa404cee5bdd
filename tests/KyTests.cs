using System.Linq;
using System.Windows.Forms;
using ObleRio;
using ObleRio.MxlCevirici;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class KyTests
{
    [Fact]
    public void AboutOpensFromMainFormWithNameAndVersionAndBaglaClosesIt()
    {
        using (MainForm main = new MainForm())
        {
            main.Show();
            string[] texts = null;
            KyAbout about = null;
            // ShowAbout must block until the dialog closes. A WinForms timer ticks inside that
            // dialog's message loop, so it can read and close it.
            Timer t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                // Stopped first so no second tick runs while the click is handled.
                t.Stop();
                about = Application.OpenForms.OfType<KyAbout>().Single();
                texts = Descendants(about).Select(c => c.Text).ToArray();
                Descendants(about).OfType<Button>().Single(b => b.Text == "Bağla").PerformClick();
            };
            t.Start();
            main.ShowAbout();
            Assert.Contains("MXL Çevirici", texts);
            Assert.Contains("Versiya " + Ky.Version + " · pulsuz tətbiq", texts);
            // Bağla must dispose the dialog, not merely hide it.
            Assert.True(about.IsDisposed);
        }
    }

    [Fact]
    public void OpenUrlReturnsWhereNoBrowserStarts()
    {
        // Passes when no exception escapes OpenUrl.
        Ky.OpenUrl("https://oblerio.example");
    }

    /// <summary>
    /// Depth-first: each control comes before its own children.
    /// </summary>
    private static Control[] Descendants(Control c) =>
        c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x))).ToArray();
}
