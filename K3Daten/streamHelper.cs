using System;
using System.IO;
using System.IO.Compression;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// File and stream helpers.
    /// </summary>
    public static class streamHelper
    {
        /// <summary>
        /// Directory the program libraries were loaded from (next to the program; the folder
        /// datev\ with the settings files is there). It is the original location (CodeBase),
        /// not a shadow copy.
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

        /// <summary>Reads the file path into a MemoryStream (position 0).</summary>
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

        /// <summary>The whole content of ms, gzip-compressed.</summary>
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
        /// Records that the record repGuid of kind klasse has changed (a replikationsStatus), but
        /// only if globaleWerte.nutzeReplikation is set. With session the entry is created there
        /// and saved with it (a UnitOfWork with its CommitChanges); without session at once in a
        /// UnitOfWork of its own.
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
