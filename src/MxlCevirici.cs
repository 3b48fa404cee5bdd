/*
 * Provides a base window for the tools. The constructor builds a white header with a logo, title,
 * subtitle and a right-docked button strip, then a two-colour stripe, a dark status bar with a
 * link, and a padded Body panel that subclasses fill. Clicking the logo, clicking the header's
 * first button or pressing F1 opens the about dialog through ShowAbout. With a --kyshot= argument,
 * the Shown handler waits, lets the subclass prepare through PrepareShotAsync, copies ShotTarget,
 * this form or the about dialog from the screen into a PNG, and then exits. The about dialog is a
 * fixed, auto-sized form built from nested table and flow panels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObleRio
{
    /// <summary>Bütün ObleRio alətləri üçün ümumi forma: yuxarı ad zolağı (loqo + ad + alt başlıq + Haqqında düyməsi) və alt status zolağı.</summary>
    public class KyForm : Form
    {
        /// <summary>
        /// Fills the space left by the header, stripe and status bar, and subclasses place their
        /// content here. The padding of 12 keeps that content off the window edges.
        /// </summary>
        protected readonly Panel Body;
        /// <summary>
        /// Subclasses add their own header buttons here. Because the strip is docked right, does
        /// not wrap and grows and shrinks, each added button widens it toward the left.
        /// </summary>
        protected readonly FlowLayoutPanel HeaderButtons;
        private readonly Label _status;
        /// <summary>
        /// Kept so that every about dialog, including the one built for a screenshot, shows the
        /// same texts.
        /// </summary>
        private readonly string _title, _subtitle, _aboutText;
        /// <summary>
        /// Form that the screenshot path captures instead of this one. ShowCentered sets it, and
        /// null means this form.
        /// </summary>
        protected Form ShotTarget;

        /// <summary>
        /// Sequential layout matches the four-int rectangle that DwmGetWindowAttribute writes into.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int L, T, R, B; }

        /// <summary>
        /// Only the screenshot path uses this call, to get the window's visible frame bounds.
        /// </summary>
        [DllImport("dwmapi.dll")]
        private static extern int DwmGetWindowAttribute(IntPtr hwnd, int attr, out RECT rect, int size);

        public KyForm(string title, string subtitle, string aboutText)
        {
            _title = title; _subtitle = subtitle; _aboutText = aboutText;
            Text = title + " – ObleRio";
            Icon = Ky.AppIcon;
            Font = Ky.UiFont;
            BackColor = Ky.Back;
            AutoScaleMode = AutoScaleMode.Dpi;
            StartPosition = FormStartPosition.CenterScreen;
            MinimumSize = new Size(900, 600);
            Size = new Size(1200, 780);

            // --- yuxarı ad zolağı ---
            Panel header = new Panel { Dock = DockStyle.Top, Height = 68, BackColor = Color.White };
            PictureBox logo = new PictureBox
            {
                Image = Ky.Mark,
                SizeMode = PictureBoxSizeMode.Zoom,
                Size = new Size(48, 48),
                Location = new Point(14, 10),
                Cursor = Cursors.Hand
            };
            logo.Click += (s, e) => ShowAbout();
            Label tTitle = new Label
            {
                Text = title,
                Font = Ky.TitleFont,
                ForeColor = Ky.Dark,
                AutoSize = true,
                Location = new Point(70, 9)
            };
            Label tSub = new Label
            {
                Text = subtitle,
                Font = Ky.SubFont,
                ForeColor = Ky.Gray,
                AutoSize = true,
                Location = new Point(72, 40)
            };
            HeaderButtons = new FlowLayoutPanel
            {
                Dock = DockStyle.Right,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = false,
                Padding = new Padding(0, 18, 12, 0),
                BackColor = Color.White
            };
            HeaderButtons.Controls.Add(Ky.Btn("ObleRio haqqında", false, (s, e) => ShowAbout()));
            header.Controls.AddRange(new Control[] { HeaderButtons, logo, tTitle, tSub });

            Panel stripe = new Panel { Dock = DockStyle.Top, Height = 4 };
            stripe.Paint += (s, e) =>
            {
                // Red covers 62 percent of the width and yellow covers the rest. For example, a
                // 1000-pixel stripe gives w = 620, so red fills 0–619 and yellow fills 620–999.
                int w = stripe.Width * 62 / 100;
                using (SolidBrush red = new SolidBrush(Ky.Red)) e.Graphics.FillRectangle(red, 0, 0, w, 4);
                using (SolidBrush yel = new SolidBrush(Ky.Yellow)) e.Graphics.FillRectangle(yel, w, 0, stripe.Width - w, 4);
            };
            // Without this invalidate, a resized stripe could keep the old split instead of
            // recomputing it.
            stripe.Resize += (s, e) => stripe.Invalidate();

            // --- alt zolaq ---
            Panel status = new Panel { Dock = DockStyle.Bottom, Height = 28, BackColor = Ky.Dark };
            _status = new Label
            {
                Dock = DockStyle.Fill,
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(10, 0, 0, 0),
                Text = "Hazırdır"
            };
            LinkLabel lnk = new LinkLabel
            {
                Dock = DockStyle.Right,
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleRight,
                Padding = new Padding(0, 6, 10, 0),
                Text = "ObleRio · 1C proqramlaşdırma və təhsil mərkəzi · oblerio.example",
                LinkColor = Ky.Yellow,
                ActiveLinkColor = Color.White,
                LinkBehavior = LinkBehavior.HoverUnderline
            };
            // Only the trailing site name is clickable, because the link area starts at the total
            // text length minus that name's length.
            lnk.LinkArea = new LinkArea(lnk.Text.Length - "oblerio.example".Length, "oblerio.example".Length);
            lnk.LinkClicked += (s, e) => Ky.OpenUrl("https://oblerio.example");
            status.Controls.Add(_status);
            status.Controls.Add(lnk);

            Body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12), BackColor = Ky.Back };
            // Add order matters for docking, since WinForms lays out docked controls starting from
            // the last one added. Status takes the bottom first, then header takes the top, the
            // stripe sits under the header, and Body fills what remains.
            Controls.Add(Body);
            Controls.Add(stripe);
            Controls.Add(header);
            Controls.Add(status);

            // KeyPreview lets the form see F1 before the focused child control does.
            KeyPreview = true;
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.F1) { ShowAbout(); e.Handled = true; }
            };

            // --kyshot=path: pəncərənin ekran görüntüsü (yalnız dizayn yoxlanması üçün); --kyabout ilə Haqqında pəncərəsi çəkilir.
            string[] argv = Environment.GetCommandLineArgs();
            // The text after the prefix is used as the output PNG path.
            string shot = argv.FirstOrDefault(a => a.StartsWith("--kyshot="));
            if (shot != null)
            {
                bool about = argv.Contains("--kyabout");
                // The delays give layout, painting and any asynchronous preparation time to
                // finish. The wait is at least 3.6 seconds in total, plus 0.8 seconds with
                // --kyabout.
                Shown += async (s, e) =>
                {
                    await System.Threading.Tasks.Task.Delay(1500);
                    // Preparation errors are swallowed so the capture still takes place.
                    try { await PrepareShotAsync(); } catch { }
                    await System.Threading.Tasks.Task.Delay(1500);
                    Form toCapture = ShotTarget ?? this;
                    if (about)
                    {
                        // A modeless copy is shown here instead of calling ShowAbout, because
                        // ShowDialog would block this handler until the dialog was closed.
                        KyAbout a = new KyAbout(_title, _subtitle, _aboutText);
                        a.StartPosition = FormStartPosition.CenterParent;
                        a.Show(this);
                        toCapture = a;
                        await System.Threading.Tasks.Task.Delay(800);
                    }
                    // CopyFromScreen copies whatever pixels are visible in the rectangle, so the
                    // target is raised and repainted first.
                    toCapture.TopMost = true;
                    toCapture.Activate();
                    toCapture.Refresh();
                    await System.Threading.Tasks.Task.Delay(600);
                    // Yalnız bizim pəncərəmizin sahəsi (DWM genişləndirilmiş çərçivə).
                    Rectangle r = toCapture.Bounds;
                    RECT rc;
                    try
                    {
                        // When the call succeeds and returns 0, the DWM extended frame replaces
                        // Bounds. If the call fails or the library is missing, Bounds is used as
                        // it is.
                        if (DwmGetWindowAttribute(toCapture.Handle, 9 /*EXTENDED_FRAME_BOUNDS*/, out rc, Marshal.SizeOf(typeof(RECT))) == 0)
                            r = Rectangle.FromLTRB(rc.L, rc.T, rc.R, rc.B);
                    }
                    catch (DllNotFoundException) { }
                    using (Bitmap bmp = new Bitmap(r.Width, r.Height))
                    {
                        using (Graphics g = Graphics.FromImage(bmp))
                            g.CopyFromScreen(r.Location, Point.Empty, r.Size);
                        bmp.Save(shot.Substring("--kyshot=".Length), System.Drawing.Imaging.ImageFormat.Png);
                    }
                    // The process ends after saving, so screenshot mode runs only once.
                    Application.Exit();
                };
            }
        }

        /// <summary>
        /// Hook that subclasses override to put the window in a state worth capturing. It runs only
        /// in screenshot mode.
        /// </summary>
        protected virtual void PrepareShot() { }
        /// <summary>
        /// The screenshot path awaits this method. The default runs PrepareShot synchronously, so a
        /// subclass can override either method.
        /// </summary>
        protected virtual System.Threading.Tasks.Task PrepareShotAsync()
        {
            PrepareShot();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>Pəncərəni bu pəncərənin ortasında göstərir və ekran görüntüsünün hədəfi edir.</summary>
        protected void ShowCentered(Form f)
        {
            f.StartPosition = FormStartPosition.Manual;
            f.Show(this);
            // The position is set after Show, once f's size is final. For example, an owner 1200
            // wide at Left 100 and a form f 400 wide give x = 100 + (1200 − 400) / 2 = 500.
            f.Location = new Point(Left + (Width - f.Width) / 2, Top + (Height - f.Height) / 2);
            ShotTarget = f;
        }

        public string Status
        {
            get { return _status.Text; }
            // Refresh repaints the label at once, so the text appears even while a long operation
            // keeps the UI thread busy.
            set { _status.Text = value; _status.Refresh(); }
        }

        public void ShowAbout()
        {
            // Each call builds a new dialog, shows it modally and disposes of it when it closes.
            using (KyAbout a = new KyAbout(_title, _subtitle, _aboutText))
                a.ShowDialog(this);
        }
    }

    /// <summary>ObleRio haqqında məlumat pəncərəsi — hər alətin içində var.</summary>
    public class KyAbout : Form
    {
        /// <summary>
        /// Builds the whole dialog once. It has a two-column top row with the logo and a text
        /// column, then a separator, fixed paragraphs and a right-to-left button bar, and the form
        /// auto-sizes around root.
        /// </summary>
        public KyAbout(string app, string subtitle, string aboutApp)
        {
            Text = "ObleRio haqqında";
            Icon = Ky.AppIcon;
            Font = Ky.UiFont;
            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false; ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(20);

            TableLayoutPanel root = new TableLayoutPanel { ColumnCount = 1, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Location = new Point(20, 20) };

            TableLayoutPanel top = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = new Padding(0) };
            PictureBox logo = new PictureBox { Image = Ky.Logo, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(200, 200), Margin = new Padding(0, 0, 16, 0) };
            FlowLayoutPanel txt = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = new Padding(0) };
            // Local label factory. A MaximumSize with height 0 caps the width at w and lets
            // AutoSize wrap long text onto more lines.
            Label L(string t, Font f, Color c, int w, Padding m) { return new Label { Text = t, Font = f, ForeColor = c, AutoSize = true, MaximumSize = new Size(w, 0), Margin = m }; }
            txt.Controls.Add(L(app, Ky.TitleFont, Ky.Dark, 424, new Padding(0, 4, 0, 2)));
            txt.Controls.Add(L("Versiya " + Ky.Version + " · pulsuz tətbiq", Ky.SubFont, Ky.Gray, 424, new Padding(2, 0, 0, 10)));
            txt.Controls.Add(L(aboutApp, Ky.UiFont, Ky.Dark, 424, new Padding(2, 0, 0, 0)));
            top.Controls.Add(logo, 0, 0);
            top.Controls.Add(txt, 1, 0);
            root.Controls.Add(top);

            Panel sep = new Panel { Size = new Size(640, 3), Margin = new Padding(0, 14, 0, 10) };
            // Uses the same 62 percent red and yellow split as the main window's stripe.
            sep.Paint += (s, e) => { using (SolidBrush red = new SolidBrush(Ky.Red), yellow = new SolidBrush(Ky.Yellow)) { e.Graphics.FillRectangle(red, 0, 0, sep.Width * 62 / 100, 3); e.Graphics.FillRectangle(yellow, sep.Width * 62 / 100, 0, sep.Width, 3); } };
            root.Controls.Add(sep);

            root.Controls.Add(L("ObleRio – 1C proqramlaşdırma və təhsil mərkəzi", Ky.UiBold, Ky.Red, 640, new Padding(0, 0, 0, 6)));
            root.Controls.Add(L("ObleRio Bakıda fəaliyyət göstərən komandadır: 1C proqramlaşdırma, sistem inteqrasiyası, n8n əsaslı biznes avtomatlaşdırması və 1C təlimləri (fərdi və korporativ kurslar) üzrə xidmət göstərir.", Ky.UiFont, Ky.Dark, 640, new Padding(0, 0, 0, 8)));
            root.Controls.Add(L("oblerio.example saytında pulsuz 1C emalları, onlayn alətlər (əmək haqqı, kredit, ƏDV kalkulyatorları, QR Studio), 1C xətaları kataloqu, kurs proqramı və məqalələr var. Bu tətbiq ObleRio tərəfindən pulsuz paylanır.", Ky.UiFont, Ky.Dark, 640, new Padding(0, 0, 0, 8)));
            root.Controls.Add(L("Sayt: oblerio.example   ·   Telefon: +000 00 000 00 00", Ky.UiFont, Ky.Gray, 640, new Padding(0, 0, 0, 12)));

            // A right-to-left flow puts the first added button, close, at the right edge, with
            // site to its left.
            FlowLayoutPanel bar = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Size = new Size(640, 40), Margin = new Padding(0) };
            Button close = Ky.Btn("Bağla", false, (s, e) => Close());
            Button site = Ky.Btn("oblerio.example saytına keç", true, (s, e) => Ky.OpenUrl("https://oblerio.example"));
            bar.Controls.Add(close);
            bar.Controls.Add(site);
            root.Controls.Add(bar);

            // Enter and Escape both close the dialog.
            AcceptButton = close; CancelButton = close;
            Controls.Add(root);
        }
    }
}
