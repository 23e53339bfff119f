using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Xpo;

namespace K3Daten
{
    public static class CashHelpers
    {
        /// <summary>
        /// Next free debtor number in the range between first and last (in either order): the
        /// highest number taken in the range plus 1, or the lower bound if none is taken; once
        /// the end of the range is reached, the smallest free number in it. 0 if the range is full.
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
