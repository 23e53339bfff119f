/*
 * Checks what the window shows at start-up. Each test loads a data set and the settings through
 * Umgebung, then opens the window inside a Dialoge scope and reads its controls by field name. The
 * first test uses three January 2024 invoices, and the second uses only the master data.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace DatevSchnittstelle.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ZeigtZeitraumUnverarbeiteteUndJahre()
        {
            Umgebung.Daten(Testdaten.ZweiVeranstalter);
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            // Dialoge is created before the window and disposed after it, because nested using
            // blocks dispose in reverse order.
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                string text = Umgebung.Feld<DevExpress.XtraEditors.LabelControl>(fenster, "labelControl1").Text;
                // This is the first invoice date, 2024-01-05, in day.month.year form. The expected
                // 3 matches the three invoice entries of ZweiVeranstalter.
                Assert.Contains("05.01.2024", text);
                Assert.Contains("3", text);
                var jahre = Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsJahre");
                Assert.Contains("2024", ((System.Windows.Forms.ComboBox)jahre).Items.Cast<object>().Select(x => x.ToString()));
                Assert.Empty(dialoge.Meldungen);
            }
        }

        /// <summary>Without any booking the window still offers the years from the fiscal-year start.</summary>
        [Fact]
        public void Start_OhneBuchungen_ZeigtJahre()
        {
            Umgebung.Daten(Testdaten.Stamm);
            Umgebung.Einstellungen(Umgebung.Datev(), Umgebung.Kontenrahmen());
            using (var dialoge = new Dialoge())
            using (var fenster = Umgebung.Fenster())
            {
                var jahre = Umgebung.Feld<DevExpress.XtraEditors.ComboBoxEdit>(fenster, "cboBuchungsJahre");
                Assert.Contains("2024", ((System.Windows.Forms.ComboBox)jahre).Items.Cast<object>().Select(x => x.ToString()));
                Assert.Empty(dialoge.Meldungen);
            }
        }
    }
}
