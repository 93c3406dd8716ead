// Stand-in for the outside class library Oklabi_NET: base object, exceptions, enumerator, type
// filter and the small value classes (Datum, OklabiManaged). Written from the project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Oklabi_NET
{
    /// <summary>Base of the library's objects; Vernichte releases what the object holds.</summary>
    public partial class OklabiObjekt
    {
        public virtual void Vernichte() { }

        /// <summary>The systems carry their EPSG code as value (see Enums.cs).</summary>
        public static int GibEpsgCode(eKoordRefSys krs)
        {
            int code = (int)krs;
            return code > 2 ? code : 0;
        }

        public static bool IstHoehensystem(eKoordRefSys krs)
        {
            return krs == eKoordRefSys.DHHN92 || krs == eKoordRefSys.DHHN2016 || krs == eKoordRefSys.im_Lagesystem;
        }

        public static bool IstKoordRefSys(eKoordRefSys krs)
        {
            return krs != eKoordRefSys.Unbekannt && krs != eKoordRefSys.IstLokal && !IstHoehensystem(krs);
        }
    }

    /// <summary>The library's exception: a message with a severity.</summary>
    public partial class Ausnahme : Exception
    {
        private readonly eMeldTyp schwere;

        public Ausnahme(string text, eMeldTyp schwere = eMeldTyp.Fehler, Exception innen = null) : base(text, innen)
        {
            this.schwere = schwere;
        }

        public string GibMeldungstext() { return Message; }
        public eMeldTyp GibSchwere() { return schwere; }
        public string GibStackTrace() { return StackTrace ?? ""; }

        public static string GibAusnahmeText(Exception e)
        {
            if (e == null) return "";
            Ausnahme a = e as Ausnahme;
            string text = a != null ? a.GibMeldungstext() : e.GetType().Name + ": " + e.Message;
            return e.InnerException != null ? text + " (" + GibAusnahmeText(e.InnerException) + ")" : text;
        }
    }

    /// <summary>Thrown when a value that may only be read is to be changed.</summary>
    public partial class NurLesen : Ausnahme
    {
        public NurLesen(string text) : base(text, eMeldTyp.WARNUNG) { }
    }

    /// <summary>Thrown when a profile file or a profile entry cannot be read.</summary>
    public partial class ProfilFehler : Ausnahme
    {
        public ProfilFehler(string text, Exception innen = null) : base(text, eMeldTyp.Fehler, innen) { }
    }

    /// <summary>
    /// Walks a list. It serves both styles the callers use: MoveNext/Current (starts before the
    /// first element) and IstBeendet/GibObjekt/Weiter (starts on the first element).
    /// </summary>
    public partial class Enumerator : IEnumerator, IEnumerable
    {
        private readonly IList liste;
        private int index = -1;

        public Enumerator(IEnumerable elemente)
        {
            liste = elemente is IList l ? l : new ArrayList(new List<object>(Cast(elemente)));
        }

        private static IEnumerable<object> Cast(IEnumerable e) { foreach (object o in e) yield return o; }

        private int Position { get { return index < 0 ? 0 : index; } }

        public object Current { get { return Position < liste.Count ? liste[Position] : null; } }
        public bool MoveNext() { index++; return index < liste.Count; }
        public void Reset() { index = -1; }
        public void ZumAnfang() { index = -1; }
        public bool IstBeendet() { return Position >= liste.Count; }
        public void Weiter() { index = Position + 1; }
        public void Vernichte() { }
        public IEnumerator GetEnumerator() { return liste.GetEnumerator(); }

        public T GibObjekt<T>()
        {
            object o = Current;
            if (o is T t) return t;
            if (o == null) return default(T);
            if (o is AnyType a) return a.Gib<T>();
            return (T)Convert.ChangeType(o, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A set of object types; an object passes when its type or one of its base types is in it.</summary>
    public partial class Objektartfilter : OklabiObjekt
    {
        private readonly List<object> arten = new List<object>();
        private bool invertiert;

        public static Objektartfilter Erzeuge(ArrayList arten)
        {
            Objektartfilter f = new Objektartfilter();
            foreach (object o in arten) f.arten.Add(o);
            return f;
        }

        public void FuegeHinzu(Objektart oa) { arten.Add(oa); }
        public void Invertiere(bool invertieren) { invertiert = invertieren; }

        internal bool Erlaubt(Objektart oa)
        {
            bool drin = false;
            foreach (object o in arten)
            {
                string name = o is Objektart a ? a.GibName() : Convert.ToString(o);
                if (oa.IstVomTyp(name)) { drin = true; break; }
            }
            return drin != invertiert;
        }
    }

    /// <summary>A date with time.</summary>
    public partial class Datum : OklabiObjekt
    {
        internal DateTime Wert;

        public static Datum Erzeuge(int jahr, int monat, int tag)
        {
            return new Datum { Wert = new DateTime(jahr, monat, tag) };
        }

        public static Datum Erzeuge(int jahr, int monat, int tag, int stunde, int minute, int sekunde, int millisekunde)
        {
            return new Datum { Wert = new DateTime(jahr, monat, tag, stunde, minute, sekunde, millisekunde) };
        }

        internal static Datum Lies(string text)
        {
            return new Datum { Wert = DateTime.Parse(text, CultureInfo.InvariantCulture) };
        }

        public int Jahr() { return Wert.Year; }
        public int Monat() { return Wert.Month; }
        public int Tag() { return Wert.Day; }
        public int Stunde() { return Wert.Hour; }
        public int Minute() { return Wert.Minute; }
        public int Sekunde() { return Wert.Second; }

        public override string ToString()
        {
            return Wert.TimeOfDay == TimeSpan.Zero ? Wert.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                                                   : Wert.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}

namespace Oklabi_NET_Forms
{
    /// <summary>Helpers for texts of the data model.</summary>
    public static partial class OklabiManaged
    {
        /// <summary>Turns the escapes \n, \t, \\ and \uXXXX into their characters.</summary>
        public static string Unescape(string text)
        {
            return text == null ? null : System.Text.RegularExpressions.Regex.Unescape(text);
        }
    }
}
