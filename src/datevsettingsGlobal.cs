namespace DatevSchnittstelle
{
    /// <summary>
    /// The DATEV settings loaded last (frmDatevSchnittstelle.loadProps sets them), for code that
    /// has no reference to the window.
    /// </summary>
    public static class datevsettingsGlobal
    {
        public static PropertiesForDatev datevPropertiesGlobal { get; set; }
    }
}
