/*
 * Holds one booking record as plain mutable properties: RENummer, Betrag, valutaDate,
 * BuchungsKonto and KostenStelle. No setter validates or converts anything, so callers read back
 * exactly what they stored.
 */
using System;
using K3Daten;

namespace DatevSchnittstelle
{
    class DatevEinlesen
    {
        private string kostenStelle;
        private string rENummer;

        public string RENummer
        {
            get { return rENummer; }
            set { rENummer = value; }
        }

        private decimal betrag;

        public decimal Betrag
        {
            get { return betrag; }
            set { betrag = value; }
        }
        

        /// <summary>
        /// valutaDate is an auto-property, while the other four properties wrap explicit private
        /// backing fields.
        /// </summary>
        public DateTime valutaDate { get; set; }

        private string buchungsKonto;

        public string BuchungsKonto
        {
            get { return buchungsKonto; }
            set { buchungsKonto = value; }
        }

        public string KostenStelle 
        {
            get => kostenStelle; 
            set=> kostenStelle = value; 
        }
    }
}
