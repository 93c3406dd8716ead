// Stand-in for the outside class library Oklabi_NET: text output to files and buffers, file
// input (plain, .gz and the archive forms) with checksums.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Oklabi_NET
{
    /// <summary>Something that text can be written to.</summary>
    public partial class Ausgabe : OklabiObjekt { }

    /// <summary>A text file written line by line; a name ending in .gz is written gzip-compressed.</summary>
    public partial class DateiAusgabe : Ausgabe
    {
        private string pfad;
        private TextWriter schreiber;

        public static DateiAusgabe Erzeuge(string pfad) { return new DateiAusgabe { pfad = pfad }; }

        internal string Pfad { get { return pfad; } }

        /// <summary>Set by a converter asked to compress: the file is written gzip-compressed.</summary>
        internal bool Komprimiert;

        public void Oeffne()
        {
            if (schreiber != null) return;
            string ordner = Path.GetDirectoryName(Path.GetFullPath(pfad));
            if (!Directory.Exists(ordner)) Directory.CreateDirectory(ordner);
            Stream s = new FileStream(pfad, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            if (Komprimiert || pfad.EndsWith(".gz", StringComparison.OrdinalIgnoreCase)) s = new GZipStream(s, CompressionMode.Compress);
            schreiber = new StreamWriter(s, new UTF8Encoding(false)) { AutoFlush = !Komprimiert && !pfad.EndsWith(".gz", StringComparison.OrdinalIgnoreCase) };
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
    public partial class DateiEingabe : OklabiObjekt
    {
        private string pfad;

        public static DateiEingabe Erzeuge(string pfad)
        {
            if (!File.Exists(pfad)) throw new Ausnahme("Die Datei " + pfad + " existiert nicht");
            return new DateiEingabe { pfad = pfad };
        }

        internal string Pfad { get { return pfad; } }

        /// <summary>
        /// The file's content: a gzip-compressed file is unpacked, and of an archive (tar, zip) the
        /// first file is taken.
        /// </summary>
        internal byte[] Lies()
        {
            byte[] daten = File.ReadAllBytes(pfad);
            if (daten.Length > 2 && daten[0] == 0x1f && daten[1] == 0x8b)
                using (GZipStream gz = new GZipStream(new MemoryStream(daten), CompressionMode.Decompress))
                using (MemoryStream ms = new MemoryStream())
                {
                    gz.CopyTo(ms);
                    daten = ms.ToArray();
                }
            if (daten.Length > 4 && daten[0] == 'P' && daten[1] == 'K' && daten[2] == 3 && daten[3] == 4)
                using (ZipArchive zip = new ZipArchive(new MemoryStream(daten)))
                using (MemoryStream ms = new MemoryStream())
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                        if (e.Length > 0) { using (Stream z = e.Open()) z.CopyTo(ms); return ms.ToArray(); }
                    return new byte[0];
                }
            if (daten.Length >= 512 && Encoding.ASCII.GetString(daten, 257, 5) == "ustar")
            {
                // tar: 512-byte headers, the size in octal at offset 124; the first regular file is taken
                for (int pos = 0; pos + 512 <= daten.Length; )
                {
                    long groesse = Convert.ToInt64(Encoding.ASCII.GetString(daten, pos + 124, 11).Trim('\0', ' '), 8);
                    char typ = (char)daten[pos + 156];
                    if ((typ == '0' || typ == '\0') && groesse > 0)
                    {
                        byte[] inhalt = new byte[groesse];
                        Array.Copy(daten, pos + 512, inhalt, 0, groesse);
                        return inhalt;
                    }
                    pos += 512 + (int)((groesse + 511) / 512 * 512);
                }
                return new byte[0];
            }
            return daten;
        }

        internal string LiesText() { return new UTF8Encoding(false).GetString(Lies()).TrimStart('\uFEFF'); }

        /// <summary>
        /// Compares the checksum that the file names with the one computed over its content. The
        /// checksum is the SHA-256 (hex) of the text before the line that holds "#Pruefsumme:
        /// &lt;hex&gt;", which the writers put last. Returns the expected and the computed sum.
        /// </summary>
        public bool VergleichePruefsumme(ref string erwartet, ref string berechnet)
        {
            string text = LiesText();
            int i = text.LastIndexOf("#Pruefsumme:", StringComparison.Ordinal);
            int zeile = i < 0 ? text.Length : text.LastIndexOf('\n', i) + 1;
            Match m = Regex.Match(i < 0 ? "" : text.Substring(i), @"^#Pruefsumme:\s*([0-9A-Fa-f]+)");
            erwartet = m.Success ? m.Groups[1].Value : "";
            berechnet = Pruefsumme(text.Substring(0, zeile));
            return erwartet.Length > 0 && string.Equals(erwartet, berechnet, StringComparison.OrdinalIgnoreCase);
        }

        internal static string Pruefsumme(string inhalt)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(new UTF8Encoding(false).GetBytes(inhalt))).Replace("-", "").ToLowerInvariant();
        }
    }

    /// <summary>An output that collects text in memory.</summary>
    public partial class TextpufferAusgabe : Ausgabe
    {
        internal readonly StringBuilder Puffer = new StringBuilder();
        public string GibPuffer() { return Puffer.ToString(); }
    }

    /// <summary>A text buffer with its output.</summary>
    public partial class Textpuffer : OklabiObjekt
    {
        private readonly TextpufferAusgabe ausgabe = new TextpufferAusgabe();
        public static Textpuffer Erzeuge() { return new Textpuffer(); }
        public Ausgabe GibAusgabe() { return ausgabe; }
    }
}
