/*
 * The contract between the main window and its plug-ins: where a plug-in is filed in the menus
 * (Kategorie, Gruppe, Beschreibung, Untergruppen), whether it is shown, the parameters it is
 * handed and the results it gives back, and the call that runs it on a data set.
 */
using System.Collections;

namespace OKSTRAPlugin
{
  public interface IPlugin
  {
    string Kategorie { get; }

    string Gruppe { get; }

    string Beschreibung { get; }

    string[] Untergruppen { get; }

    bool Sichtbarkeit { get; }

    bool Anzeige { get; }

    object[] Parameter { get; set; }

    object[] Ergebnis { get; }

    ArrayList FuehreAus (Oklabi_NET.Datenbestand bestand, string[] parms,
                         Oklabi_NET.Fortschrittswaechter progress, Oklabi_NET.Abbruchsignal cancel);
  }
}
