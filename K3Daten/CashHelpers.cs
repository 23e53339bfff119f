using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Hilfen rund um die Kasse.
    /// </summary>
    public static class CashHelpers
    {
        /// <summary>
        /// Nächste freie Debitorennummer im Bereich zwischen first und last (die Reihenfolge der
        /// Grenzen ist gleich): die höchste im Bereich vergebene Nummer plus 1, ohne vergebene die
        /// untere Grenze; ist das Ende des Bereichs erreicht, die kleinste freie Nummer darin.
        /// 0, wenn der Bereich voll ist.
        /// </summary>
        public static int DebitorenNummernCheck(int first, int last)
        {
            int von = Math.Min(first, last);
            int bis = Math.Max(first, last);

            HashSet<int> vergeben = new HashSet<int>();
            foreach (tblDebitorenKreditorenManagement eintrag in new XPQuery<tblDebitorenKreditorenManagement>(XpoDefault.Session))
            {
                foreach (string nummer in new[] { eintrag.Debitorennummer1, eintrag.Debitorennummer2 })
                {
                    int wert;
                    if (int.TryParse(nummer?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out wert))
                    {
                        vergeben.Add(wert);
                    }
                }
            }

            List<int> imBereich = vergeben.Where(x => x >= von && x <= bis).ToList();
            long naechste = imBereich.Count == 0 ? von : (long)imBereich.Max() + 1;
            if (naechste <= bis)
            {
                return (int)naechste;
            }
            for (int nummer = von; nummer <= bis; nummer++)
            {
                if (!vergeben.Contains(nummer))
                {
                    return nummer;
                }
                if (nummer == int.MaxValue)
                {
                    break;
                }
            }
            return 0;
        }
    }
}
