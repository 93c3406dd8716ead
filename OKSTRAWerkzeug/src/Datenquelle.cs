/*
 * Wraps a Datenbestand with a display name and an optional base name, and builds the version and
 * object-count text shown for it. The static helpers search ArrayLists that may hold other types.
 * They match only Datenquelle entries whose Bestand compares equal through CompareTo, not by
 * reference.
 */
using Oklabi_NET;
using System;

namespace OKSTRAWerkzeug
{
  public class Datenquelle
  {
    private Datenbestand m_Bestand;
    /// <summary>
    /// Both names default to empty strings; the two-argument constructor leaves Basename empty.
    /// </summary>
    private string m_Name = "";
    private string m_Basename = "";

    public Datenquelle (Datenbestand bestand, string name)
    {
      this.m_Bestand = bestand;
      this.m_Name = name;
    }

    public Datenquelle (Datenbestand bestand, string name, string basename)
    {
      this.m_Bestand = bestand;
      this.m_Name = name;
      this.m_Basename = basename;
    }

    public string Name
    {
      get => this.m_Name;
      set => this.m_Name = value;
    }

    public string Basename
    {
      get => this.m_Basename;
      set => this.m_Basename = value;
    }

    public Datenbestand Bestand => this.m_Bestand;

    /// <summary>
    /// Empty when there is no Bestand, otherwise text of the form "Version: &lt;version text&gt;,
    /// &lt;count&gt; Objekte". The Version object is passed to Vernichte once its text has been
    /// read.
    /// </summary>
    public string Version
    {
      get
      {
        if (this.m_Bestand == null)
          return "";
        Oklabi_NET.Version version = this.m_Bestand.GibVersion ();
        string str = "Version: " + version.GibText (true) + ", " + this.m_Bestand.GibAnzahl ().ToString () + " Objekte";
        version.Vernichte ();
        return str;
      }
    }

    /// <summary>
    /// A blank or whitespace-only name is left out, so the text then starts directly with the
    /// version part; with neither name nor Bestand the result is empty.
    /// </summary>
    public string Beschriftung
    {
      get
      {
        string str = "";
        if (this.m_Name != null && this.m_Name.Trim ().Length > 0)
          str = this.m_Name + " ";
        if (this.m_Bestand != null)
          str += this.Version;
        return str;
      }
    }

    /// <summary>
    /// Returns false for a null list or null bestand, without looking at any entry.
    /// </summary>
    public static bool Contains (System.Collections.ArrayList liste, Datenbestand bestand)
    {
      if (liste != null && bestand != null)
      {
        System.Collections.IEnumerator enumerator = liste.GetEnumerator ();
        while (enumerator.MoveNext ())
        {
          if (NavigatorObjekt.PrüfeTyp (enumerator.Current, typeof (Datenquelle)) && bestand.CompareTo ((object) ((Datenquelle) enumerator.Current).Bestand) == 0)
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The counter advances for every entry, including skipped non-Datenquelle ones, so the result
    /// is a position in liste itself. For example, a string followed by a matching source gives 1.
    /// Null input or no match gives -1.
    /// </summary>
    public static int IndexOf (System.Collections.ArrayList liste, Datenbestand bestand)
    {
      if (liste != null && bestand != null)
      {
        int num = -1;
        System.Collections.IEnumerator enumerator = liste.GetEnumerator ();
        while (enumerator.MoveNext ())
        {
          ++num;
          if (NavigatorObjekt.PrüfeTyp (enumerator.Current, typeof (Datenquelle)) && bestand.CompareTo ((object) ((Datenquelle) enumerator.Current).Bestand) == 0)
            return num;
        }
      }

      return -1;
    }

    /// <summary>
    /// The match is removed only after the loop ends, because changing an ArrayList while
    /// enumerating it makes MoveNext throw. Only the first match is removed.
    /// </summary>
    public static void Remove (System.Collections.ArrayList liste, Datenbestand bestand)
    {
      Datenquelle obj = (Datenquelle) null;
      if (liste != null && bestand != null)
      {
        System.Collections.IEnumerator enumerator = liste.GetEnumerator ();
        while (enumerator.MoveNext ())
        {
          if (NavigatorObjekt.PrüfeTyp (enumerator.Current, typeof (Datenquelle)) && bestand.CompareTo ((object) ((Datenquelle) enumerator.Current).Bestand) == 0)
          {
            obj = (Datenquelle) enumerator.Current;
            break;
          }
        }
      }

      if (obj == null)
        return;
      liste.Remove ((object) obj);
    }

    /// <summary>
    /// Accepts a mixed list: Datenquelle entries are unwrapped to their Bestand, bare Datenbestand
    /// entries are kept and anything else is dropped. Order is preserved, and the result is never
    /// null.
    /// </summary>
    public static System.Collections.ArrayList BestandListe (System.Collections.ArrayList liste)
    {
      System.Collections.ArrayList arrayList = new System.Collections.ArrayList ();
      if (liste != null)
      {
        System.Collections.IEnumerator enumerator = liste.GetEnumerator ();
        while (enumerator.MoveNext ())
        {
          if (NavigatorObjekt.PrüfeTyp (enumerator.Current, typeof (Datenquelle)))
          {
            arrayList.Add ((object) ((Datenquelle) enumerator.Current).Bestand);
          }
          else
          {
            if (NavigatorObjekt.PrüfeTyp (enumerator.Current, typeof (Datenbestand)))
              arrayList.Add ((object) (Datenbestand) enumerator.Current);
          }
        }
      }

      return arrayList;
    }
  }
}
