// Stand-in for the outside class library Oklabi_NET: the migration of a data set into another
// version of its data model, by object type and property name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Oklabi_NET
{
    public partial class Datenbestand
    {
        /// <summary>
        /// Copies the objects of the source into the result (a data set of the target version): each
        /// object into the type of the same name, each value into the property of the same name,
        /// relations to the copies, key-table values to the target's entry with the same key, other
        /// values converted to the target property's type. What has no counterpart is reported and
        /// left out; a relation whose inverse has a counterpart is carried by it.
        /// </summary>
        public void Migriere(Datenbestand quelle, Version ziel, Datenbestand ergebnis)
        {
            if (!ergebnis.GibVersion().IstGleich(ziel)) throw new Ausnahme("Der Zielbestand hat nicht die Version " + ziel.GibText(true));
            ergebnis.KoordRefSys = quelle.KoordRefSys;
            ergebnis.Hoehensystem = quelle.Hoehensystem;
            ergebnis.Fbl = quelle.Fbl;
            foreach (KeyValuePair<eMetadaten, System.Collections.ArrayList> m in quelle.Metadaten) ergebnis.Metadaten[m.Key] = new System.Collections.ArrayList(m.Value);
            Dictionary<Fachobjekt, Fachobjekt> kopien = new Dictionary<Fachobjekt, Fachobjekt>();
            HashSet<string> gemeldet = new HashSet<string>();
            int fehlend = 0;
            foreach (Fachobjekt fo in quelle.Objekte.ToList())
            {
                Objektart oa = Objektart.Gib(fo.GibObjektartname(), ziel);
                if (oa == null)
                {
                    fehlend++;
                    Umgebung.Melde(-1, "Objekt " + (fo.Quellkennung ?? fo.GibIdentifizierer().ToString()) + ": die Objektart " + fo.GibObjektartname() + " hat in " + ziel.GibText(true) + " keine Entsprechung", eMeldTyp.WARNUNG);
                    continue;
                }
                Fachobjekt neu = ergebnis.FuegeHinzu(oa);
                neu.Quellkennung = fo.Quellkennung;
                kopien[fo] = neu;
            }
            int i = 0;
            foreach (KeyValuePair<Fachobjekt, Fachobjekt> k in kopien)
            {
                Austausch.PruefeAbbruch();
                Austausch.MeldeFortschritt(++i, kopien.Count);
                foreach (Eigenschaft e in k.Key.GibObjektart().GibEigenschaften(true))
                {
                    List<object> werte = k.Key.Gib(e.GibName()).Werte;
                    if (werte.Count == 0) continue;
                    Eigenschaft z = Eigenschaft.Gib(e.GibName(), k.Value.GibObjektart());
                    if (z == null)
                    {
                        if (!DurchInverse(e, werte, kopien) && gemeldet.Add(k.Key.GibObjektartname() + "." + e.GibName()))
                            Umgebung.Melde(-1, "Die Eigenschaft " + e.GibName() + " der Objektart " + k.Key.GibObjektartname() + " hat in " + ziel.GibText(true) + " keine Entsprechung", eMeldTyp.WARNUNG);
                        continue;
                    }
                    foreach (object w in werte)
                    {
                        object wert = Wert(w, z, kopien);
                        if (wert == null)
                            Umgebung.Melde(-1, "Objekt " + (k.Key.Quellkennung ?? k.Key.GibIdentifizierer().ToString()) + ": der Wert '" + AnyType.Text(w) + "' der Eigenschaft " + e.GibName() + " hat in " + ziel.GibText(true) + " keine Entsprechung", eMeldTyp.WARNUNG);
                        else
                            k.Value.FuegeHinzu(z.GibName(), AnyType.Erzeuge(wert));
                    }
                }
            }
            Umgebung.Melde(-1, "Migration nach " + ziel.GibText(true) + ": " + kopien.Count + " Objekte übernommen, " + fehlend + " ohne Entsprechung", eMeldTyp.Protokoll);
        }

        /// <summary>True when every partner is copied and has the property's inverse in the target.</summary>
        private static bool DurchInverse(Eigenschaft e, List<object> werte, Dictionary<Fachobjekt, Fachobjekt> kopien)
        {
            return e.GibInverse().Length > 0 && werte.All(w => w is Fachobjekt p && kopien.TryGetValue(p, out Fachobjekt pk) && pk.HatEigenschaft(e.GibInverse()));
        }

        private static object Wert(object w, Eigenschaft z, Dictionary<Fachobjekt, Fachobjekt> kopien)
        {
            if (w is Fachobjekt fo)
            {
                if (kopien.TryGetValue(fo, out Fachobjekt kopie)) return kopie;
                Objektart tabelle = z.GibAssoziation();
                Eigenschaft k = fo.GibObjektart().Kennung();
                return tabelle == null || k == null ? null : tabelle.GibEintrag(fo.Gib(k.GibName()).GibText());
            }
            if (w is Geometrie g) return g.Mit(g.Krs, g.Hs);
            if (z.GibTyp() == eTyp.Assoziation) return null;
            if (AnyType.TypVon(w) == z.GibTyp()) return w;
            try { return AnyType.Lies(z.GibTyp(), AnyType.Text(w)).Werte.FirstOrDefault(); }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException) { return null; }
        }
    }
}
