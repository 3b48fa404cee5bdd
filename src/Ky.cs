using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace ObleRio
{
    /// <summary>ObleRio alətlərinin ümumi görünüşü: rənglər, şriftlər, şəkillər, düymələr və sayt keçidi.</summary>
    public static class Ky
    {
        public const string Version = "1.0";

        public static readonly Color Back = Color.FromArgb(244, 245, 247);
        public static readonly Color Dark = Color.FromArgb(34, 38, 46);
        public static readonly Color Gray = Color.FromArgb(110, 116, 126);
        public static readonly Color Red = Color.FromArgb(200, 30, 45);
        public static readonly Color Yellow = Color.FromArgb(250, 190, 20);

        public static readonly Font UiFont = new Font("Segoe UI", 9.75f);
        public static readonly Font UiBold = new Font("Segoe UI", 9.75f, FontStyle.Bold);
        public static readonly Font TitleFont = new Font("Segoe UI", 16f, FontStyle.Bold);
        public static readonly Font SubFont = new Font("Segoe UI", 9f);

        // The art is missing: the mark, the logo and the icon are blank placeholders made here.
        public static readonly Image Mark = Blank(48);
        public static readonly Image Logo = Blank(200);
        public static readonly Icon AppIcon = Icon.FromHandle(Blank(32).GetHicon());

        private static Bitmap Blank(int size)
        {
            Bitmap b = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.Gainsboro);
            return b;
        }

        /// <summary>Mətnə görə ölçülən düymə; əsas düymə qırmızı fonda ağ yazı ilə.</summary>
        public static Button Btn(string text, bool primary, EventHandler click)
        {
            Button b = new Button { Text = text, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(8, 2, 8, 2), Cursor = Cursors.Hand };
            if (primary)
            {
                b.FlatStyle = FlatStyle.Flat;
                b.FlatAppearance.BorderSize = 0;
                b.BackColor = Red;
                b.ForeColor = Color.White;
            }
            b.Click += click;
            return b;
        }

        /// <summary>Ünvanı standart brauzerdə açır; brauzer başlamırsa heç nə etmir.</summary>
        public static void OpenUrl(string url)
        {
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
            catch (Win32Exception) { }
        }
    }
}
