/*
 * Scans every Betriebskilometer object of an OKSTRA data set and gives each one whose in_Block is
 * empty a default block for its road. The road is reached through bei_Strassenpunkt, then
 * auf_Abschnitt_oder_Ast, then the road link, taking only the first referenced object at each step
 * and skipping the record if any step is missing. Blocks are created lazily and cached per road,
 * so all records on one road share a block. Only after the scan are the cached blocks passed to
 * bestand.Verschiebe. Failures are shown in a message box and never thrown, and the returned list
 * is always empty.
 */
using Oklabi_NET;
using OKSTRAWerkzeug;
using System;
using System.Collections;
using System.Windows.Forms;

namespace OKSTRAPlugin
{
    public class BkmKorrektur : IPlugin
    {
        private bool anzeige;
        private bool sichtbarkeit = true;
        private object[] parameter;
        private object[] ergebnis;

        public BkmKorrektur()
        {
            Sichtbarkeit = true;
            Anzeige = false;
        }

        public ArrayList FuehreAus(Oklabi_NET.Datenbestand bestand,
                string[] parms, Fortschrittswaechter progress, Abbruchsignal cancel)
        {
            ArrayList Res = new ArrayList();
            // A null data set returns at once, without any message.
            if (bestand == null) return Res;
            try
            {
                Oklabi_NET.Version bv = bestand.GibVersion();
                // Data sets of any other model return silently; the comparison is exact and
                // case-sensitive.
                if (bv.GibFachdatenmodell().GibName() != "OKSTRA")
                    return Res;
                // Scan errors are caught here with their own message, so the outer catch reports
                // only failures while reading the version and model name.
                try
                {
                    Objektartfilter filter = new Objektartfilter();
                    filter.FuegeHinzu(Objektart.Gib("Betriebskilometer", bv));
                    Objektart blockArt = Objektart.Gib("Block", bv);
                    // Chooses the road link name further down: major version 1 uses
                    // gehoert_zu_Strasse, any other version uses zu_Strasse.
                    int Hauptversion = bv.GibHauptversion();
                    Enumerator objEnum = bestand.GibEnumerator(filter);
                    String mstr;
                    int anz = 0;
                    // anzInsg counts every record visited, including skipped ones, while anz
                    // counts only records that were given a block.
                    int anzInsg = 0;
                    // Maps a road's InternId string to the block created for it during this run;
                    // it holds only blocks made here, never existing ones.
                    Hashtable Blöcke = new Hashtable();
                    while (objEnum.MoveNext())
                    {
                        anzInsg++;
                        Fachobjekt bkm = (Fachobjekt)objEnum.Current;
                        // Records that already have at least one block are left unchanged.
                        if (bkm.Gib("in_Block").GibAnzahl() > 0)
                            continue;
                        AnyType A = bkm.Gib("bei_Strassenpunkt");
                        // Skips the record when the reference is unset or does not refer to
                        // objects; the same guard is repeated at each later step.
                        if (A.IstUnbelegt() || A.GibTyp() != eTyp.OBJEKT)
                            continue;
                        Enumerator eSP = A.GibEnumerator();
                        Fachobjekt SPunkt = null;
                        // The loop takes only the first referenced object, so any further objects
                        // are ignored.
                        while (eSP.MoveNext())
                        {
                            SPunkt = (Fachobjekt)eSP.Current;
                            break;
                        }
                        if (SPunkt == null)
                            continue;
                        A = SPunkt.Gib("auf_Abschnitt_oder_Ast");
                        if (A.IstUnbelegt() || A.GibTyp() != eTyp.OBJEKT)
                            continue;
                        eSP = A.GibEnumerator();
                        Fachobjekt absAst = null;
                        while (eSP.MoveNext())
                        {
                            absAst = (Fachobjekt)eSP.Current;
                            break;
                        }
                        if (absAst == null)
                            continue;
                        A = absAst.Gib(Hauptversion == 1 ? "gehoert_zu_Strasse" : "zu_Strasse");
                        if (A.IstUnbelegt() || A.GibTyp() != eTyp.OBJEKT)
                            continue;
                        eSP = A.GibEnumerator();
                        Fachobjekt str = null;
                        while (eSP.MoveNext())
                        {
                            str = (Fachobjekt)eSP.Current;
                            break;
                        }
                        if (str == null)
                            continue;
                        A = str.Gib("InternId");
                        String blkID = A.Gib<String>();
                        Fachobjekt blk = null;
                        AnyType aT;
                        // Example: three records on road X and one on road Y produce two blocks,
                        // and anz becomes 4.
                        if (Blöcke.ContainsKey(blkID))
                            blk = (Fachobjekt)Blöcke[blkID];
                        else
                        {
                            // The new block is only cached here; it reaches bestand through
                            // Verschiebe after the loop.
                            blk = blockArt.GibInstanz();
                            aT = AnyType.Erzeuge("00000000");
                            blk.Setze("Blocknummer", aT);
                            // Every AnyType created in this loop is released with Vernichte once
                            // the Setze or FuegeHinzu call has returned.
                            aT.Vernichte();
                            aT = AnyType.Erzeuge(str);
                            blk.FuegeHinzu("auf_Strasse", aT);
                            aT.Vernichte();
                            Blöcke[blkID] = blk;
                        }
                        aT = AnyType.Erzeuge(blk);
                        bkm.FuegeHinzu("in_Block", aT);
                        aT.Vernichte();
                        anz++;
                    }
                    // An exception inside the loop skips this step, so no new block is passed on,
                    // although links already added to records stay in place.
                    IDictionaryEnumerator blkEnum = Blöcke.GetEnumerator();
                    while (blkEnum.MoveNext())
                    {
                        Fachobjekt blk = (Fachobjekt)blkEnum.Value;
                        bestand.Verschiebe(blk);
                    }
                    // Reports corrected records against all visited ones, for example 4 of 10.
                    mstr
                        = "Korrektur der Blockzuordnung  für " + anz.ToString()
                        + " (von " + anzInsg.ToString() + ") ausgeführt";
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(mstr,
                        "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, DialogResult.No);
                }
                catch (Exception e)
                {
                    String mstr
                        = "Fehler bei Korrektur der Blockzuordnung " + " Meldung lautet:\n" + e.Message;
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(mstr,
                        "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Hand, DialogResult.No);
                }
            }
            catch (Exception e)
            {
                // Oklabi_NET exceptions supply their text through GibMeldungstext; any other
                // exception uses Message.
                string msg = NavigatorObjekt.PrüfeTyp(e, typeof(Oklabi_NET.Ausnahme))
                            ? (e as Oklabi_NET.Ausnahme).GibMeldungstext() : e.Message;

                String mstr
                    = "Fehler bei Bestimmung der Bestandsversion, Meldung lautet:\n"
                    + msg;
                OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow(mstr,
                    "Fehler", MessageBoxButtons.OK,MessageBoxIcon.Hand, DialogResult.No);
            }
            return Res;
        }
        #region Properties
        public string Kategorie { get { return "Plugins"; } }
        public string Beschreibung { get { return "Betriebskilometer korrigieren"; } }
        public string Gruppe { get { return "Korrekturen"; } }
        /// <summary>
        /// A new array is built on every access.
        /// </summary>
        public string[] Untergruppen { get { return new string[] { "Block defaultieren" }; } }
        public bool Multibestand { get { return false; } }
        public bool Anzeige { get { return anzeige; } set { anzeige = value; } }
        public bool Sichtbarkeit { get { return sichtbarkeit; } set { sichtbarkeit = value; } }
        public Object[] Parameter { get { return parameter; } set { parameter = value; } }
        public Object[] Ergebnis { get { return ergebnis; } set { ergebnis = value; } }
        #endregion
    }
}
