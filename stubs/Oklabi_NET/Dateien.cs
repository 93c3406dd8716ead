// Stand-in for the outside class library Oklabi_NET: text output to files and buffers, file
// input (plain, .gz and the archive forms) with checksums.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace Oklabi_NET
{
    /// <summary>Something that text can be written to.</summary>
    public class Ausgabe : OklabiObjekt { }

    /// <summary>A text file written line by line; a name ending in .gz is written gzip-compressed.</summary>
    public class DateiAusgabe : Ausgabe
    {
        private string pfad;
        private TextWriter schreiber;

        public static DateiAusgabe Erzeuge(string pfad) { return new DateiAusgabe { pfad = pfad }; }

        internal string Pfad { get { return pfad; } }

        public void Oeffne()
        {
            if (schreiber != null) return;
            string ordner = Path.GetDirectoryName(Path.GetFullPath(pfad));
            if (!Directory.Exists(ordner)) Directory.CreateDirectory(ordner);
            Stream s = new FileStream(pfad, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            if (pfad.EndsWith(".gz", StringComparison.OrdinalIgnoreCase)) s = new GZipStream(s, CompressionMode.Compress);
            schreiber = new StreamWriter(s, new UTF8Encoding(false));
        }

        internal TextWriter Schreiber { get { Oeffne(); return schreiber; } }

        public void SchreibeZeile(string zeile) { lock (this) Schreiber.WriteLine(zeile); }
        public void Leere() { lock (this) if (schreiber != null) schreiber.Flush(); }
        public void Schliesse() { lock (this) { if (schreiber != null) schreiber.Dispose(); schreiber = null; } }
        public string GibBeschreibung() { return pfad; }
        public eKodierung GibKodierung() { return eKodierung.UTF8; }
        public override void Vernichte() { Schliesse(); }
    }

    /// <summary>A file to read. Compressed forms (.gz) are read through gzip.</summary>
    public class DateiEingabe : OklabiObjekt
    {
        private string pfad;

        public static DateiEingabe Erzeuge(string pfad)
        {
            if (!File.Exists(pfad)) throw new Ausnahme("Die Datei " + pfad + " existiert nicht");
            return new DateiEingabe { pfad = pfad };
        }

        internal string Pfad { get { return pfad; } }

        /// <summary>The file's bytes, unpacked when the file is gzip-compressed.</summary>
        internal byte[] Lies()
        {
            byte[] daten = File.ReadAllBytes(pfad);
            if (daten.Length > 2 && daten[0] == 0x1f && daten[1] == 0x8b)
                using (GZipStream gz = new GZipStream(new MemoryStream(daten), CompressionMode.Decompress))
                using (MemoryStream ms = new MemoryStream())
                {
                    gz.CopyTo(ms);
                    return ms.ToArray();
                }
            return daten;
        }

        internal string LiesText() { return new UTF8Encoding(false).GetString(Lies()).TrimStart('\uFEFF'); }

        /// <summary>
        /// Compares the checksum that the file names with the one computed over its content. The
        /// checksum is the SHA-256 of the content, written as hex in a last line "#Pruefsumme:
        /// &lt;hex&gt;" (the line itself excluded). Returns the expected and the computed sum.
        /// </summary>
        public bool VergleichePruefsumme(ref string erwartet, ref string berechnet)
        {
            string text = LiesText();
            const string marke = "#Pruefsumme:";
            int i = text.LastIndexOf(marke, StringComparison.Ordinal);
            string inhalt = i >= 0 ? text.Substring(0, i) : text;
            erwartet = i >= 0 ? text.Substring(i + marke.Length).Trim() : "";
            berechnet = Pruefsumme(inhalt);
            return erwartet.Length > 0 && string.Equals(erwartet, berechnet, StringComparison.OrdinalIgnoreCase);
        }

        internal static string Pruefsumme(string inhalt)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(new UTF8Encoding(false).GetBytes(inhalt))).Replace("-", "").ToLowerInvariant();
        }
    }

    /// <summary>An output that collects text in memory.</summary>
    public class TextpufferAusgabe : Ausgabe
    {
        internal readonly StringBuilder Puffer = new StringBuilder();
        public string GibPuffer() { return Puffer.ToString(); }
    }

    /// <summary>A text buffer with its output.</summary>
    public class Textpuffer : OklabiObjekt
    {
        private readonly TextpufferAusgabe ausgabe = new TextpufferAusgabe();
        public static Textpuffer Erzeuge() { return new Textpuffer(); }
        public Ausgabe GibAusgabe() { return ausgabe; }
    }
}
