namespace ObleRio.MxlCevirici
{
    /// <summary>MXL Çevirici-nin əsas pəncərəsi.</summary>
    public class MainForm : KyForm
    {
        public MainForm() : base("MXL Çevirici",
            "1C .mxl faylının cədvəlini bərpa edir və CSV kimi saxlayır",
            "MXL Çevirici 1C:Enterprise cədvəl faylını (.mxl) açır, içindəki cədvəli bərpa edib göstərir və onu Excel-in açdığı CSV faylı kimi saxlayır.")
        {
        }
    }
}
