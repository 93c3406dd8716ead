/*
 * Merges two road data sets inside the editing tool. FuehreAus first takes the sets from the
 * Parameter slots. When the tool object is passed, the user's choice in its dialog replaces them.
 * The run stops if the schema version texts differ; otherwise it calls Vereinige and logs the
 * start, the end or the error. A group of private helpers pairs objects of two sets. Signatur
 * builds a text key per object, and Sortiere files objects by step key and signature into Paar
 * entries in sListFobj. It marks placed objects through the user attribute, which Initialisiere
 * resets to 0. Vergleiche does a deep, cycle-guarded attribute comparison whose results can be
 * cached in mapEqual.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Oklabi_NET;
using OKSTRAWerkzeug;

namespace OKSTRAPlugin
{
    /// <summary>
    /// plugin.
    /// </summary>
    public class Bestandverschmelzung : IPlugin
    {
        /// <summary>
        /// anzeige bezeichnung bereich.
        /// </summary>
        private bool anzeige;

        /// <summary>
        /// akzeptiert parameter bereich.
        /// </summary>
        private object[] parameter;

        /// <summary>
        /// ergebnis bereich.
        /// </summary>
        private object[] ergebnis;

        /// <summary>
        /// Fachobjektsignaturen je Arbeitsschritt.
        /// </summary>
        private SortedList<string, SortedList<string, Paar>> sListFobj;

        /// <summary>
        /// Ergebnisse bereits erfolgter Vergleiche.
        /// </summary>
        private Hashtable mapEqual;

        /// <summary>
        /// sichtbarkeit bezeichnung bereich.
        /// </summary>
        private bool sichtbarkeit = true;



        /// <summary>
        /// erzeugt bereich.
        /// </summary>
        public Bestandverschmelzung()
        {

            // The visibility field already starts as true and the display field as false. Setting
            // both through the properties keeps the starting state explicit in one place.
            this.Sichtbarkeit = true;
            this.Anzeige = false;
        }
        #region IPlugin Members

        /// <summary>
        /// kategorie eigenschaft.
        /// </summary>
        public string Kategorie
        {
            // A fixed text that the host uses to file the plug-in; it never changes at run time.
            get { return "Plugins"; }
        }

        /// <summary>
        /// beschreibung eigenschaft.
        /// </summary>
        public string Beschreibung
        {
            // A fixed German label for the action the plug-in offers.
            get { return "Datenbestände verschmelzen"; }
        }

        /// <summary>
        /// gruppe eigenschaft.
        /// </summary>
        public string Gruppe
        {
            // A fixed group label for the plug-in.
            get { return "Verschmelzung"; }
        }

        /// <summary>
        /// untergruppen eigenschaft.
        /// </summary>
        public string[] Untergruppen
        {
            // A new empty array is built on every call, so each caller gets its own instance and
            // no subgroups are listed.
            get { return new string[] { }; }
        }

        /// <summary>
        /// multibestand eigenschaft.
        /// </summary>
        public bool Multibestand
        {
            // Always false. The plug-in instead gets hold of its second data set itself, through
            // Parameter or through the tool's selection dialog.
            get { return false; }
        }

        /// <summary>
        /// anzeige eigenschaft.
        /// </summary>
        public bool Anzeige
        {
            // A plain accessor over the field; nothing in FuehreAus reads it.
            get => anzeige;
            set => anzeige = value;
        }

        /// <summary>
        /// sichtbarkeit eigenschaft.
        /// </summary>
        public bool Sichtbarkeit
        {
            // A plain accessor over the field, which starts as true.
            get => sichtbarkeit;
            set => sichtbarkeit = value;
        }


        /// <summary>
        /// parameter eigenschaft.
        /// </summary>
        public object[] Parameter
        {
            // FuehreAus reads positional slots from this array. Slot 1 and slot 2 are the two data
            // sets, and slot 4 is the tool object. Each slot is only used when it holds an
            // instance of exactly that type.
            get { return parameter; }
            set
            {
                // The array is stored as given, without a copy or checks. A null or short array
                // simply leaves the defaults in FuehreAus in place.
                parameter = value;
            }
        }

        /// <summary>
        /// ergebnis eigenschaft.
        /// </summary>
        public object[] Ergebnis
        {
            // FuehreAus does not fill this; its outcome is the merged data set itself, plus the
            // log and dialog messages.
            get { return ergebnis; }
            set { ergebnis = value; }
        }

        /// <summary>
        /// führt bereich aus.
        /// </summary>
        ///
        /// <param name="bs">bs-Objekt.</param>
        /// <param name="parms">parms-Objekt.</param>
        /// <param name="progress">progress-Objekt.</param>
        /// <param name="cancel">cancel-Objekt.</param>
        ///
        /// <returns></returns>
        public ArrayList FuehreAus(Datenbestand bs, string[] parms, Fortschrittswaechter progress, Abbruchsignal cancel)
        {
            // Returned on every path, including the early exits. Nothing in this method adds
            // entries to it.
            ArrayList resultListe = new ArrayList();
            if ((Parameter != null) && (Parameter.Length > 0) &&
                (Parameter[0] != null) && (Parameter[0].GetType() == typeof(string)))
            {
            }

            // The data set passed by the host is the default first set; the second set has no
            // default and stays null unless a slot or the dialog supplies it.
            Datenbestand db = bs;
            Datenbestand dbx = null;
            // GetType() == typeof(...) is an exact type test, so an instance of a subclass in this
            // slot is ignored and the default kept.
            if ((Parameter != null) && (Parameter.Length > 1) &&
                (Parameter[1] != null) && (Parameter[1].GetType() == typeof(Datenbestand)))
            {
                db = (Datenbestand)Parameter[1];
            }
            if ((Parameter != null) && (Parameter.Length > 2) &&
                (Parameter[2] != null) && (Parameter[2].GetType() == typeof(Datenbestand)))
            {
                dbx = (Datenbestand)Parameter[2];
            }

            if ((Parameter != null) && (Parameter.Length > 3) &&
                (Parameter[3] != null) && (Parameter[3].GetType() == typeof(Profil)))
            {
                Profil profil = (Profil)Parameter[3];
            }

            OKSTRAWerkzeug.OKSTRAWerkzeug liste = null;
            // With the tool object present, the interactive path below can replace both data sets
            // taken from the slots.
            if ((Parameter != null) && (Parameter.Length > 4) &&
                (Parameter[4] != null) && (Parameter[4].GetType() == typeof(OKSTRAWerkzeug.OKSTRAWerkzeug)))
            {
                liste = (OKSTRAWerkzeug.OKSTRAWerkzeug)Parameter[4];
            }
            try
            {
                Datenquelle quelle = null;
                Datenquelle quellex = null;

                if (liste != null)
                {
                    liste.MultiBestand = true;
                    // Asks again after each load until at least two sets are loaded or the user
                    // answers No. No is also the default button. If a load adds nothing, the
                    // question simply repeats.
                    while ((liste.BestandListe == null || liste.BestandListe.Count < 2))
                    {
                        if (OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Es sind keine zwei Datenbestände geladen. Wollen Sie einen weiteren Datenbestand laden?", "Datenbestand laden?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.DialogResult.No) == System.Windows.Forms.DialogResult.No) break;
                        liste.LadeOkstraDatei(this, null, null);
                    }

                    // Checked again because the loop above may have ended with the user declining.
                    // In that case the sets from the Parameter slots are kept.
                    if (liste.BestandListe != null && liste.BestandListe.Count > 1)
                    {
                        // Only the first two chosen entries are used, and any further ones are
                        // ignored. With fewer than two, quelle and quellex stay null and the
                        // earlier db/dbx values remain.
                        ArrayList quellenliste = liste.WähleBestände(false, false, true);
                        if (quellenliste != null && quellenliste.Count > 1)
                        {
                            quelle = (Datenquelle)quellenliste[0];
                            quellex = (Datenquelle)quellenliste[1];
                        }
                    }
                }
                // A dialog choice always wins over the Parameter slots; each side is replaced
                // independently.
                if (quelle != null) db = quelle.Bestand;
                if (quellex != null) dbx = quellex.Bestand;

                // Both sides are required. For example, with one loaded set and no slot 2, dbx is
                // still null here, so the user is told and the run ends without merging.
                if (db == null || dbx == null)
                {
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Keine zwei Datenbestände für Verschmelzung vorhanden. Der Vorgang wird abgebrochen.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.DialogResult.No);
                    return resultListe;
                }
                // The versions are compared by their text form, GibText(true). A mismatch shows
                // both texts and ends the run before anything is changed.
                Oklabi_NET.Version v1 = db.GibVersion();
                Oklabi_NET.Version v2 = dbx.GibVersion();
                if (v1.GibText(true) != v2.GibText(true))
                {
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Die gewählten Datenbestände besitzen verschiedene Versionen:\n   " + v1.GibText(true) + "\n   " + v2.GibText(true) + "\nDie Verschmelzung wird beendet.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.DialogResult.No);
                    return resultListe;
                }
                try
                {
                    // The labels use ?. because quelle and quellex are null when the sets came
                    // from the Parameter slots. The null then concatenates as an empty string,
                    // giving "" in the log.
                    Umgebung.Melde(-1, "Verschmelze Datenbestände \"" + quelle?.Beschriftung + "\" und \"" + quellex?.Beschriftung + "\"", eMeldTyp.EREIGNIS, eProtokollTyp.INFO);
                    Umgebung.Melde(-1, System.DateTime.Now.ToString() + " Start der Verschmelzung", eMeldTyp.EREIGNIS, eProtokollTyp.INFO);
                    // This wait message goes to the status column; the finally block below
                    // replaces it with an empty message on every exit.
                    Umgebung.Melde(-1, "Verschmelze Datenbestände... bitte warten", eMeldTyp.EREIGNIS, eProtokollTyp.MELDESPALTE);
                    // Called on db with dbx as argument. Any exception it throws is caught by the
                    // handler below, which reports it instead of letting it reach the host.
                    db.Vereinige(dbx);
                    Umgebung.Melde(-1, System.DateTime.Now.ToString() + " Verschmelzung beendet", eMeldTyp.EREIGNIS, eProtokollTyp.INFO);
                    if (liste != null)
                    {
                        if (Object.Equals(liste.Bestand, db)) liste.Bestand = db;
                        else if (Object.Equals(liste.Bestand, dbx)) liste.Bestand = dbx;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is turned into a readable text once, then used both for the
                    // error log entry and for the warning dialog. The early return still passes
                    // through the outer finally.
                    string msg = Ausnahme.GibAusnahmeText(ex);
                    Umgebung.Melde(-1, System.DateTime.Now.ToString() + " Verschmelzung beendet mit Fehler: " + msg, eMeldTyp.Fehler, eProtokollTyp.INFO);
                    OKSTRAWerkzeug.OKSTRAWerkzeug.MessageBoxShow("Es gab einen Fehler bei der Verschmelzung der Datenbestände:\n   " + msg, "Warnung", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.DialogResult.No);
                    return resultListe;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }

            finally
            {
                // Runs after every return inside the try, including the early ones after the
                // dialogs. This clears the status column message set before the merge.
                Umgebung.Melde(-1, "", eMeldTyp.EREIGNIS, eProtokollTyp.MELDESPALTE);
            }
            return resultListe;
        }
        /*
         * Initialisiere die Benutzerattribute der Fachobjekte.
         */
        private void Initialisiere(Datenbestand bestand)
        {
            // A null data set is skipped. Otherwise every object's user attribute is reset to 0,
            // which the second pass of Sortiere relies on to tell unplaced objects (0) from placed
            // ones (nonzero).
            if (bestand != null)
            {
                Enumerator enm = bestand.GibEnumerator();
                while (enm.MoveNext())
                {
                    ((Oklabi_NET.Fachobjekt)enm.Current).SetzeBenutzerattribut(0);
                }
            }
        }
        /*
         * Fachobjekt unterdrücken
         */
        private bool Unterdrückt(Objektart oa)
        {
            // A null type counts as suppressed, so callers skip it rather than filtering on it.
            if (oa == null) return true;
            // Key tables are never suppressed, even when their schema name matches one of the
            // texts below.
            if (oa.IstSchluesseltabelle()) return false;
            string ns = oa.GibSchemaname();
            // A plain substring test. For example, any non-key type whose schema name contains
            // "Geometrieschema" anywhere is suppressed.
            if (ns.IndexOf("Geometrieschema")>=0) return true;
            if (ns.IndexOf("direct_position")>= 0) return true;

            return false;
        }
        /*
         * Fachobjekte übergehen und eindeutige Signaturen in eine Liste einhängen
         */
        private void Sortiere(string pass, List<string> oaNamenListe, string gap, Oklabi_NET.Version v1, Datenbestand bestand1, Datenbestand bestand2)
        {
            // Bei bestand1 das passkey Attribut der Fachobjekte nach den jeweiligen Bestaenden besetzen
            bool bEinlesen = true;
            // Names before gap are read from bestand1 and matched against bestand2. The gap name
            // itself is skipped, and names after it are read from bestand2 alone.
            foreach (string oaName in oaNamenListe)
            {
                if (oaName == gap)
                {
                    bEinlesen = false;
                    continue;
                }
                // Arbeitsschritt in die Map eintagen
                string steps = pass + oaName;
                // Every type is resolved against the schema version v1, even when its objects are
                // read from bestand2.
                Objektart oart = Objektart.Gib(oaName, v1);
                if (Unterdrückt(oart)) continue;
                Umgebung.Melde(-1, "Sortiere Fachobjekte... (" + oaName + ")", eMeldTyp.EREIGNIS, eProtokollTyp.MELDESPALTE);
                Objektartfilter ofilter = Objektartfilter.Erzeuge(new ArrayList { oart });

                // The set to read switches at the gap. The filter limits both this walk and the
                // partner search below to the one type.
                Oklabi_NET.Enumerator enm = (bEinlesen) ? bestand1.GibEnumerator(ofilter) : bestand2.GibEnumerator(ofilter);
                while (enm.MoveNext())
                {
                    Fachobjekt f1 = (Fachobjekt)enm.Current;
                    // Objects whose signature is empty cannot be keyed and are left out of this
                    // pass. Their user attribute is not changed.
                    string cs1 = Signatur(f1);
                    if (cs1.Length < 1) continue;

                    // Map fuer Fachobjektsignaturen auswaehlen oder neu anlegen
                    SortedList<string, Paar> streamFObj = null;
                    // sListFobj maps a step key (pass + type name) to the signatures of that step,
                    // each with its Paar. It must already exist when Sortiere runs. A step's inner
                    // list is only created once the step yields its first object, so steps without
                    // objects have no entry.
                    if (sListFobj.ContainsKey(steps))
                    {
                        streamFObj = sListFobj[steps];
                    }
                    else
                    {
                        streamFObj = new SortedList<string, Paar>();
                        sListFobj.Add(steps, streamFObj);
                    }

                    // Key ist vom Bestand 1 besetzt
                    Paar ofs = null;
                    if (bEinlesen)
                    {
                        bool bFound = false;
                        // Suche einen eindeutigen Partner aus Bestand 2
                        Enumerator enm1 = bestand2.GibEnumerator(ofilter);
                        // A linear scan of bestand2 that recomputes each candidate's signature. It
                        // stops at the first object with the same text, so only one partner per
                        // bestand1 object is taken.
                        while (enm1.MoveNext())
                        {
                            Fachobjekt f2 = (Fachobjekt)enm1.Current;
                            string cs2 = Signatur(f2);
                            // A match files both objects under the shared signature. An existing
                            // Paar gains them on its two sides, and because Paar ignores a second
                            // object with the same identifier, a bestand2 object matched by
                            // several bestand1 objects is kept once.
                            if (cs1 == cs2)
                            {
                                // Beide Dateien besitzen diesen Schluesselwert
                                if (streamFObj.ContainsKey(cs1))
                                {
                                    ofs = streamFObj[cs1];
                                    ofs.AddVon(f1);
                                    ofs.AddNach(f2);
                                }
                                else
                                {
                                    ofs = new Paar(f1, f2);
                                    streamFObj.Add(cs1, ofs);
                                }
                                // The nonzero mark tells the second pass that both objects are
                                // already placed.
                                f1.SetzeBenutzerattribut(4711);
                                f2.SetzeBenutzerattribut(4711);
                                bFound = true;
                                break;
                            }
                        }
                        // Without a partner, the bestand1 object is filed on the von side only. An
                        // existing entry with the same signature still collects it.
                        if (!bFound)
                        {
                            if (streamFObj.ContainsKey(cs1))
                            {
                                ofs = streamFObj[cs1];
                                ofs.AddVon(f1);
                            }
                            else
                            {
                                ofs = new Paar(f1, null);
                                streamFObj.Add(cs1, ofs);
                            }
                            f1.SetzeBenutzerattribut(4711);
                        }
                    }
                    else
                    {
                        // Objects of types after the gap have no counterpart search and always go
                        // to the nach side of their signature's Paar.
                        if (streamFObj.ContainsKey(cs1))
                        {
                            ofs = streamFObj[cs1];
                            ofs.AddNach(f1);
                        }
                        else
                        {
                            ofs = new Paar(null, f1);
                            streamFObj.Add(cs1, ofs);
                        }
                        f1.SetzeBenutzerattribut(4711);
                    }
                }
            }

            // The second pass only covers the type names before gap; the loop ends at the gap.
            // That makes the flag true for every name this pass looks at.
            bEinlesen = true;
            // Schritt 2 : Noch nicht sortierte Fachobjekte einhaengen
            foreach (string oaName in oaNamenListe)
            {
                if (oaName == gap)
                {
                    bEinlesen = false;
                    break;
                }
                // Arbeitsschritt in die Map eintagen
                string steps = pass + oaName;
                Objektart oart = Objektart.Gib(oaName, v1);
                if (Unterdrückt(oart)) continue;
                Umgebung.Melde(-1, "Sortiere Fachobjekte... (" + oaName + ")", eMeldTyp.EREIGNIS, eProtokollTyp.MELDESPALTE);
                Objektartfilter ofilter = Objektartfilter.Erzeuge(new ArrayList { oart });
                if (bEinlesen)
                {
                    // Picks up the bestand2 objects of these types that the first pass never
                    // matched. They are the ones still carrying user attribute 0, which assumes
                    // Initialisiere has run on bestand2 beforehand.
                    Enumerator enm1 = bestand2.GibEnumerator(ofilter);
                    while (enm1.MoveNext())
                    {
                        Fachobjekt f2 = (Fachobjekt)enm1.Current;
                        if (f2.GibBenutzerattribut() != 0) continue;
                        string cs1 = Signatur(f2);

                        // Map fuer Fachobjektsignaturen auswaehlen oder neu anlegen
                        SortedList<string, Paar> streamFObj = null;
                        if (sListFobj.ContainsKey(steps))
                        {
                            streamFObj = sListFobj[steps];
                        }
                        else
                        {
                            streamFObj = new SortedList<string, Paar>();
                            sListFobj.Add(steps, streamFObj);
                        }
                        Paar ofs = null;
                        // The same get-or-create step as in the first pass, but only the nach side
                        // is filled. Each object is marked so a repeated run of this pass does not
                        // file it twice.
                        if (streamFObj.ContainsKey(cs1))
                        {
                            ofs = streamFObj[cs1];
                            ofs.AddNach(f2);
                        }
                        else
                        {
                            ofs = new Paar(null, f2);
                            streamFObj.Add(cs1, ofs);
                        }
                        f2.SetzeBenutzerattribut(4711);
                    }
                }
            }
        }

        /*
         * Überprüfung ob der Vergleich f1,f2 schon in der EqualHashmap vorhanden ist
         * Rückgabe true: Vergleich ist schon gemacht worden
         */
        private bool VergleichErfolgt(ulong ident1, ulong ident2, ref bool bRes)
        {
            Hashtable ht = null;
            // A null cache is treated as empty. Lookups depend on argument order, so a result
            // stored for (a, b) is not found for (b, a).
            if (mapEqual != null && mapEqual.ContainsKey(ident1))
            {
                ht = (Hashtable)mapEqual[ident1];
                if (ht.ContainsKey(ident2))
                {
                    // bRes is only written on a hit. On a miss it keeps whatever value the caller
                    // set.
                    bRes = (bool)ht[ident2];
                    return true;
                }
            }
            return false;
        }
        /*
         * Hashmap mit Resultat des Vergleichs erstellen
         */
        private void VergleichErgebnis(ulong ident1, ulong ident2, bool bRes)
        {
            // The cache is created on first use. It is a two-level table: first identifier, then
            // second identifier, then the stored result.
            if (mapEqual == null) mapEqual = new Hashtable();
            Hashtable ht = null;
            if (mapEqual.ContainsKey(ident1))
            {
                ht = (Hashtable)mapEqual[ident1];
            }
            else
            {
                ht = new Hashtable();
                mapEqual.Add(ident1, ht);
            }
            // The first stored result for a pair is kept, and later results for the same pair are
            // ignored.
            if (!ht.ContainsKey(ident2))
            {
                ht.Add(ident2, bRes);
            }
        }

        /*
         * Vergleich ob zwei Fachobjekte f1 und f2 identische Attributbelegungen besitzen.
         * Rueckgabe true : die Fachobjekte sind bzgl des Attributsatzes identisch.
         */
        private bool Vergleiche(Fachobjekt f1, Fachobjekt f2)
        {
            // Different object types, or a missing object, are never equal; no cache entry is
            // written for these cases.
            if (f1 == null || f2 == null || f1.GibObjektart().CompareTo(f2.GibObjektart()) != 0) return false;
            // When CompareTo reports the two objects as equal, that is accepted straight away,
            // without the cache or a deep comparison.
            if (f1.CompareTo(f2) == 0) return true;
            {
                // Ergebnis der Vergleichsmethode aus der Map holen
                bool bRes = false;
                ulong ident1 = f1.GibIdentifizierer();
                ulong ident2 = f2.GibIdentifizierer();
                // A cached result is returned as is. Otherwise the deep comparison below starts at
                // depth 0 with an empty visited table, and its result is stored for the next call
                // with the same pair.
                if (VergleichErfolgt(ident1, ident2, ref bRes)) return bRes;

                Vergleiche(f1, f2, new Hashtable(), ref bRes, 0);
                VergleichErgebnis(ident1, ident2, bRes);
                return bRes;
            }
        }
        /*
         * Vergleichsiterrator mit geloopten Referenzen
         */
        private void Vergleiche(Fachobjekt f1, Fachobjekt f2, Hashtable visited, ref bool bRes, int depth)
        {
            // Reset first so that every early return below means "not equal". Only reaching the
            // end of the attribute loop sets true.
            bRes = false;
            // Limits recursion through references. A chain more than 100 levels deep counts as
            // unequal.
            if (depth > 100)
            {
                return;
            }
            if (f1 == null || f2 == null || f1.GibObjektart().CompareTo(f2.GibObjektart()) != 0) return;
            if (f1.CompareTo(f2) == 0)
            {
                bRes = true;
                return;
            }
            // visited maps each identifier on the current comparison path to its partner. The
            // finally block removes this frame's entries again, so the table only ever holds the
            // pairs of the frames still active above.
            ulong ident1 = f1.GibIdentifizierer();
            ulong ident2 = f2.GibIdentifizierer();
            // Meeting an object that is already on the current path ends this branch as unequal.
            // Callers check the table first and treat a pair that is both on the path as equal.
            if (visited.ContainsKey(ident1)) return;
            visited.Add(ident1, ident2);
            if (visited.ContainsKey(ident2)) return;
            visited.Add(ident2, ident1);
            try
            {

                Objektart oArt = f1.GibObjektart();
                // Vorab-Probe bei Fachobjekten mit Fachkennung
                if (depth > 0 && oArt.HatFachkennung())
                {
                    // Only reached for nested objects (depth > 0) whose type has a Fachkennung. If
                    // both have a single, set string Fachkennung and the texts match, they are
                    // taken as equal without comparing attributes. A mismatch falls through to the
                    // full comparison.
                    AnyType fk1 = f1.Gib("Fachkennung");
                    if (!fk1.IstUnbelegt() && fk1.GibTyp() == eTyp.TSTRING && !fk1.IstMehrwertig())
                    {
                        AnyType fk2 = f2.Gib("Fachkennung");
                        if (!fk2.IstUnbelegt() && fk2.GibTyp() == eTyp.TSTRING && !fk2.IstMehrwertig())
                        {
                            string fks1 = fk1.Gib<string>();
                            string fks2 = fk2.Gib<string>();
                            if (fks1 == fks2)
                            {
                                bRes = true;
                                return;
                            }
                        }
                    }
                }

                // Only the property names of f1 are checked, each read from f2 by the same name.
                // Artificial, implicit and inverse properties take no part.
                foreach (string s1 in f1.GibEigenschaftsnamen())
                {
                    Eigenschaft property = Eigenschaft.Gib(s1, oArt);
                    if (property.IstKuenstlich()) continue;
                    if (property.IstImplizit()) continue;
                    if (property.IstInvers()) continue;
                    AnyType av1 = f1.Gib(s1);
                    AnyType av2 = f2.Gib(s1);

                    eTyp art1 = av1.GibTyp();
                    eTyp art2 = av2.GibTyp();

                    // Different value types end the comparison as unequal; binary values are
                    // skipped and never decide the result.
                    if (art1 != art2)
                    {
                        return; // Ungleicher Datentyp
                    }
                    if (art1 == eTyp.TBINARY)
                    {
                        // Diese werden nicht unterstuetzt
                        continue;
                    }
                    // Both values must agree in being multi-valued and, when multi-valued, in
                    // being ordered. The element counts must also agree before any element is
                    // looked at.
                    bool bmehr = av1.IstMehrwertig();
                    bool bem = av2.IstMehrwertig();
                    bool bgeord1 = av1.IstGeordnet();
                    bool bgeord2 = av2.IstGeordnet();
                    // Mindestmass beim Reverenzen ungleichen Wert erkennen
                    if (bmehr)
                    {
                        if (!bem)
                        {
                            return;
                        }
                        // beide mehrwertig
                        if (bgeord1 != bgeord2)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // beide einwertig
                        if (bem)
                        {
                            return;
                        }
                    }
                    int num1 = av1.GibAnzahl();
                    int num2 = av2.GibAnzahl();
                    if (num1 != num2)
                    {
                        return;
                    }
                    // Unordered multi-valued references are compared as a multiset. Each element
                    // of av1 must find a not-yet-used equal element in av2. For example, [A, B]
                    // against [B', A']: A skips B', matches A'; B then matches B'.
                    if (bmehr && !bgeord1 && art1 == eTyp.TREFERENCE)
                    {
                        Enumerator kdv1 = av1.GibEnumerator();
                        // Holds the identifiers of av2 elements already claimed, so no av2 element
                        // serves as partner twice.
                        List<ulong> itemCntrlList = new List<ulong>();
                        while (!kdv1.IstBeendet())
                        {
                            Fachobjekt fv1 = kdv1.GibObjekt<Fachobjekt>();
                            ulong ident1Clild = fv1.GibIdentifizierer();
                            Enumerator kdv2 = av2.GibEnumerator();
                            bool bFoundEq = false;
                            while (!kdv2.IstBeendet())
                            {
                                // identische Sets der Referenzen testen:
                                Fachobjekt fv2 = kdv2.GibObjekt<Fachobjekt>();
                                ulong ident2Clild = fv2.GibIdentifizierer();
                                if (!itemCntrlList.Contains(ident2Clild)) // Die Reihenfolge der referenznachbarn darf im Div.-abschnitt gemischt sein
                                {
                                    bool bResI = false;
                                    // Both objects already on the current path are taken as equal.
                                    // This is how reference cycles end without endless recursion.
                                    if (visited.ContainsKey(ident1Clild) && visited.ContainsKey(ident2Clild))
                                    {
                                        bResI = true; // sehr guter Zustand: beide Objekte sind schon mal vorbeigelaufen
                                    }
                                    else
                                    {
                                        // A cache hit supplies bResI directly. A miss leaves it
                                        // false and the nested comparison below decides.
                                        if (VergleichErfolgt(ident1Clild, ident2Clild, ref bResI))
                                        {
                                            // bekanntes Resultat, in Hashtable ist bekannt, ob die beiden rekursiv verknuepften OklabiObjekte, schon mal in der Beobachtung waren oder nicht
                                        }
                                        else
                                        {
                                            Vergleiche(fv1, fv2, visited, ref bResI, depth + 1);
                                            // Nested results are only cached when the child's type
                                            // is suppressed (geometry or direct_position schemas,
                                            // or no type), so all other nested pairs are compared
                                            // again on the next call.
                                            if (Unterdrückt(fv1.GibObjektart())) VergleichErgebnis(ident1Clild, ident2Clild, bResI);
                                        }
                                    }
                                    if (bResI)
                                    {
                                        itemCntrlList.Add(fv2.GibIdentifizierer());
                                        bFoundEq = true;
                                        break;
                                    }
                                }
                                kdv2.Weiter();
                            }
                            // The first av1 element without an equal, unused partner ends the
                            // comparison as unequal. The first-fit choice is never revisited.
                            if (!bFoundEq) return;
                            kdv1.Weiter();
                        }
                    }
                    else
                    {
                        // Ordered or single values are compared position by position. The equal
                        // counts checked above make both walks end together.
                        Enumerator kdv1 = av1.GibEnumerator();
                        Enumerator kdv2 = av2.GibEnumerator();
                        bool bdiff = false;
                        // Numbers closer than this accuracy count as equal. For example, with
                        // 0.001, values 1.0000 and 1.0005 differ by 0.0005 and pass, while 1.0000
                        // and 1.0010 do not.
                        double dCmpAccuracy = Umgebung.GibVergleichsgenauigkeit();
                        while (!kdv1.IstBeendet())
                        {
                            if (art1 == eTyp.TREFERENCE)
                            {

                                Fachobjekt fv1 = kdv1.GibObjekt<Fachobjekt>();
                                Fachobjekt fv2 = kdv2.GibObjekt<Fachobjekt>();

                                ulong ident1Clild = fv1.GibIdentifizierer();
                                ulong ident2Clild = fv2.GibIdentifizierer();
                                bool bResI = false;
                                // The same cycle rule and cache use as in the unordered case.
                                // Here, though, any unequal pair at a position ends the
                                // comparison.
                                if (visited.ContainsKey(ident1Clild) && visited.ContainsKey(ident2Clild))
                                {
                                    bResI = true; // sehr guter Zustand: beide Objekte sind schon mal vorbeigelaufen
                                }
                                else
                                {
                                    if (VergleichErfolgt(ident1Clild, ident2Clild, ref bResI))
                                    {
                                        // bekanntes Resultat, in Hashtable ist bekannt, ob die beiden rekursiv verknuepften OklabiObjekte, schon mal in der Beobachtung waren oder nicht
                                    }
                                    else
                                    {

                                        Vergleiche(fv1, fv2, visited, ref bResI, depth + 1);
                                        if (Unterdrückt(fv1.GibObjektart())) VergleichErgebnis(ident1Clild, ident2Clild, bResI);

                                    }
                                }
                                if (bResI) // Rekursion bewerten
                                {
                                    // wie oben
                                }
                                else
                                {
                                    bdiff = true;
                                    break;
                                }
                            }
                            else if (art1 == eTyp.TDOUBLE)
                            {
                                double dbl1 = kdv1.GibObjekt<double>();
                                double dbl2 = kdv2.GibObjekt<double>();
                                if (Math.Abs(dbl2 - dbl1) >= dCmpAccuracy)
                                {
                                    bdiff = true;
                                    break;
                                }
                            }
                            else if (art1 == eTyp.TSINGLE)
                            {
                                // The first float is widened to double, so the difference and the
                                // accuracy test are computed in double.
                                double f1x = kdv1.GibObjekt<float>();
                                float f2x = kdv2.GibObjekt<float>();
                                if (Math.Abs(f2x - f1x) >= dCmpAccuracy)
                                {
                                    bdiff = true;
                                    break;
                                }
                            }
                            else
                            {
                                // This compares the text of the whole attribute, not of the
                                // current element, so every iteration gives the same outcome.
                                string s1x = av1.GibText();
                                string s2x = av2.GibText();
                                if (s1x != s2x)
                                {
                                    bdiff = true;
                                    break;
                                }
                            }
                            kdv1.Weiter();
                            kdv2.Weiter();
                        }
                        // Any difference found in the walk ends the comparison as unequal, with
                        // bRes still false.
                        if (bdiff) return; // Abbrechen
                    }
                }
                // Only reached when every checked property matched.
                bRes = true; // kein Abbruch, gleiche Objekte
            }
            finally
            {
                // Runs on every exit from the try, including the early returns. It removes this
                // frame's pair so that sibling comparisons do not see it on the path.
                if (visited.ContainsKey(ident1)) visited.Remove(ident1);
                if (visited.ContainsKey(ident2)) visited.Remove(ident2);
            }
        }
        /*
         * Signatur eines Fachobjekts
         */
        private string Signatur(Fachobjekt f)
        {
            if (f == null) return "";
            // Each top-level signature gets its own table of visited objects, so separate calls
            // never share state.
            return Signatur(f, new Hashtable());
        }
        /*
         * Signatur eines Fachobjekts
         */
        private string Signatur(Fachobjekt f, Hashtable cntrlMap)
        {
            // An object seen before during this signature build contributes an empty text. That
            // ends reference cycles and makes an object count at most once per signature.
            if (f == null || cntrlMap.ContainsKey(f)) return "";
            cntrlMap.Add(f, true);

            Objektart oArt = f.GibObjektart();
            string keyText = "";
            string wS = "";
            // Types with a Fachkennung use it as the whole signature when it is a single string. A
            // text containing "?" is dropped, and an empty or dropped value falls through to the
            // attribute-based signature below.
            if (oArt.HatFachkennung())
            {
                AnyType fk = f.Gib("Fachkennung");
                if (fk.GibTyp() == eTyp.TSTRING && fk.GibAnzahl() == 1 && !fk.IstMehrwertig())
                {
                    wS = fk.Gib<string>();
                }
                if (wS.IndexOf("?") >= 0) wS = "";
            }
            else if (oArt.IstSchluesseltabelle() || oArt.IstAufzaehlung())
            {
                // Key tables and enumerations are keyed by their Kennung and Langtext properties.
                // Integers are written as digits and strings in quotes, separated by commas. For
                // example, Kennung 3 with Langtext Asphalt gives 3,"Asphalt".
                List<Eigenschaft> keyProps = new List<Eigenschaft>();
                foreach (string s1 in f.GibEigenschaftsnamen())
                {
                    Eigenschaft p1 = Eigenschaft.Gib(s1, oArt);
                    if (p1.IstKennung() || p1.IstLangtext()) keyProps.Add(p1);
                }
                foreach (Eigenschaft p1 in keyProps)
                {
                    AnyType av1 = f.Gib(p1.GibName());
                    if (av1.IstUnbelegt()) continue;
                    // The comma is added before the type switch, so a value that is neither int
                    // nor string leaves just the separator.
                    if (wS.Length > 0) wS = wS + ",";
                    switch (av1.GibTyp())
                    {
                        case eTyp.TINT:
                            wS = wS + av1.Gib<int>().ToString();
                            break;
                        case eTyp.TSTRING:
                            wS = wS + "\"" + av1.Gib<string>() + "\"";
                            break;
                    }
                }
            }
            // A non-empty key from the two cases above is final; the attribute walk only runs when
            // neither produced text.
            if (wS.Length > 0) return wS;

            // The attribute-based signature joins the set, non-artificial, non-implicit,
            // non-inverse properties with "|", in the order GibEigenschaftsnamen returns them.
            foreach (string s1 in f.GibEigenschaftsnamen())
            {
                Eigenschaft p1 = Eigenschaft.Gib(s1, oArt);
                if (p1.IstKuenstlich()) continue;
                if (p1.IstImplizit()) continue;
                if (p1.IstInvers()) continue;

                AnyType av1 = f.Gib(s1);


                if (av1.IstUnbelegt()) continue;
                // The separator is added before the value is known, so a reference whose nested
                // signature is empty still leaves a "|" behind.
                if (keyText.Length > 0) keyText += "|";
                if (av1.GibTyp() == eTyp.TREFERENCE)
                {
                    int num1 = av1.GibAnzahl();
                    // A single reference is replaced by the referenced object's own signature,
                    // built with the same visited table. Several references are summarised by
                    // count and association name. For example, Name "A1" plus two references via
                    // association X gives A1|(2*X).
                    if (num1 == 1)
                    {
                        Enumerator kdv1 = av1.GibEnumerator();
                        while (kdv1.MoveNext())
                        {
                            Fachobjekt fv1 = kdv1.GibObjekt<Fachobjekt>();
                            string ss = Signatur(fv1, cntrlMap);
                            if (ss.Length > 0)
                            {
                                keyText += ss;
                            }
                        }
                    }
                    else
                    {
                        keyText = keyText + "(" + num1.ToString() + "*" + p1.GibAssoziation().GibName() + ")";
                    }
                }
                else
                {
                    // Every other type contributes its text form as given by GibText.
                    keyText += av1.GibText();
                }
            }


            return keyText;
        }
        #endregion

        /// <summary>
        /// paar.
        /// </summary>
        private sealed class Paar
        {
            /// <summary>
            /// von bereich.
            /// </summary>
            private Hashtable von;

            /// <summary>
            /// nach bereich.
            /// </summary>
            private Hashtable nach;

            /// <summary>
            /// erzeugt bereich.
            /// </summary>
            ///
            /// <param name="v">v-Objekt.</param>
            /// <param name="n">n-Objekt.</param>
            public Paar(Fachobjekt v, Fachobjekt n)
            {
                // Null arguments are ignored, so new Paar(f, null) leaves the nach side null
                // rather than empty.
                this.AddVon(v);
                this.AddNach(n);
            }

            /// <summary>
            /// von eigenschaft.
            /// </summary>
            public Hashtable Von
            {
                // Null until the first object is added on this side; callers must expect null for
                // an empty side.
                get { return von; }
            }

            /// <summary>
            /// nach eigenschaft.
            /// </summary>
            public Hashtable Nach
            {
                // Null until the first object is added on this side, just like Von.
                get { return nach; }
            }

            /// <summary>
            /// fügt von hinzu.
            /// </summary>
            ///
            /// <param name="v">v-Objekt.</param>
            public void AddVon(Fachobjekt v)
            {
                // Keys are the object identifiers. The table is created on the first add, and a
                // second object with an identifier already present is ignored, keeping the first
                // one.
                if (v != null)
                {
                    ulong ident = v.GibIdentifizierer();
                    if (von == null)
                    {
                        von = new Hashtable();
                        von.Add(ident, v);
                    }
                    else
                    {
                        if (!von.Contains(ident)) von.Add(ident, v);
                    }
                }
            }

            /// <summary>
            /// fügt nach hinzu.
            /// </summary>
            ///
            /// <param name="n">n-Objekt.</param>
            public void AddNach(Fachobjekt n)
            {
                // Mirrors AddVon for the nach side: ignores null, creates the table on first use
                // and keeps the first object per identifier.
                if (n != null)
                {
                    ulong ident = n.GibIdentifizierer();
                    if (nach == null)
                    {
                        nach = new Hashtable();
                        nach.Add(ident, n);
                    }
                    else
                    {
                        if (!nach.Contains(ident)) nach.Add(ident, n);
                    }
                }
            }
        }
    }
}
