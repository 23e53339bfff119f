using System;
using System.IO;
using System.IO.Compression;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Datei- und Datenstromhilfen.
    /// </summary>
    public static class streamHelper
    {
        /// <summary>
        /// Verzeichnis, aus dem die Programmbibliotheken geladen wurden (neben dem Programm; dort
        /// liegt der Ordner datev\ mit den Einstellungsdateien). Genommen wird der ursprüngliche
        /// Ort (CodeBase), nicht eine Schattenkopie.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                string codeBase = typeof(streamHelper).Assembly.CodeBase;
                string pfad = string.IsNullOrEmpty(codeBase)
                    ? typeof(streamHelper).Assembly.Location
                    : new Uri(codeBase).LocalPath;
                return Path.GetDirectoryName(pfad);
            }
        }

        /// <summary>Liest die Datei path in einen MemoryStream (Position 0).</summary>
        public static MemoryStream CreateMemoryStream(string path)
        {
            MemoryStream ms = new MemoryStream();
            using (FileStream fs = File.OpenRead(path))
            {
                fs.CopyTo(ms);
            }
            ms.Position = 0;
            return ms;
        }

        /// <summary>Der ganze Inhalt von ms, gzip-komprimiert.</summary>
        public static byte[] convertToCompressedByte(MemoryStream ms)
        {
            if (ms == null)
            {
                throw new ArgumentNullException(nameof(ms));
            }
            byte[] daten = ms.ToArray();
            using (MemoryStream ziel = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(ziel, CompressionMode.Compress, true))
                {
                    gzip.Write(daten, 0, daten.Length);
                }
                return ziel.ToArray();
            }
        }

        /// <summary>
        /// Hält fest, dass sich der Datensatz repGuid der Art klasse geändert hat (ein
        /// replikationsStatus), aber nur, wenn globaleWerte.nutzeReplikation gesetzt ist. Mit session
        /// wird der Eintrag dort angelegt und mit ihr gespeichert (eine UnitOfWork mit ihrem
        /// CommitChanges); ohne session sofort in einer eigenen UnitOfWork.
        /// </summary>
        public static void setReplikationsEintraege(replikationsStatus.propClass klasse, replikationsStatus.repStatus status, Guid repGuid, Session session = null)
        {
            if (!globaleWerte.Instance().nutzeReplikation)
            {
                return;
            }
            if (session != null)
            {
                NeuerEintrag(session, klasse, status, repGuid).Save();
                return;
            }
            using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                NeuerEintrag(uow, klasse, status, repGuid).Save();
                uow.CommitChanges();
            }
        }

        private static replikationsStatus NeuerEintrag(Session session, replikationsStatus.propClass klasse, replikationsStatus.repStatus status, Guid repGuid)
        {
            replikationsStatus eintrag = new replikationsStatus(session);
            eintrag.Klasse = klasse;
            eintrag.Status = status;
            eintrag.repGuid = repGuid;
            eintrag.Zeitpunkt = DateTime.Now;
            eintrag.Benutzer = Datenbank.Login.frm_login.Instance().User;
            return eintrag;
        }
    }
}
