/*
 * Closing the navigator may save the edited profile. It then clears the node lists and shuts the
 * navigator, and the schliesst flag makes sure this happens only once. Saving finds the profile in
 * the tree, checks the sender and may ask the user before choosing a target file. The export then
 * writes the XML in passes: packages with object types, then key tables collected along the way,
 * then coordinate reference systems and meaning lists. A first pass fills the shared tables
 * oaGültigkeit and oaSchemaNodes, which the Prüfe methods read to decide whether a node differs
 * from the standard and must be written, so those checks only work while an export is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Oklabi_NET;
using Version = Oklabi_NET.Version;

namespace OKSTRAWerkzeug
{
  public partial class Navigator : ExplorerDialog
  {
    /// <summary>
    /// Runs its body only on the first call; schliesst is set before saving, so a re-entrant call
    /// while saving or closing does nothing.
    /// </summary>
    protected override void Schließe(object o, EventArgs a)
    {
      if (!schliesst)
      {
        schliesst = true;

        // bShutup is set by the Beenden menu item, so that path closes without the save step.
        if (!bShutup)
        {
          SpeichereProfil(o, a);
        }

        if (markiertItems != null)
        {
          markiertItems.Clear();
        }

        // Schema mode is reset before SchließeNavigator and the base close run.
        navigatorSingleton.schemaMode = false;
        SchließeNavigator(false);
        base.Schließe(o, a);
      }
    }

    /// <summary>
    /// FormClosing handler doing the same once-only close as Schließe, and additionally clearing
    /// the check, data type and key node lists; the tool close below runs even when schliesst was
    /// already set.
    /// </summary>
    private void BrichAb(object sender, FormClosingEventArgs e)
    {
      if (!schliesst)
      {
        schliesst = true;

        if (!bShutup)
        {
          SpeichereProfil(sender, e);
        }

        if (markiertItems != null)
        {
          markiertItems.Clear();
        }

        if (prüfKnoten != null)
        {
          prüfKnoten.Clear();
        }
        if (datentypKnoten != null)
        {
          datentypKnoten.Clear();
        }
        if (schlüsselKnoten != null)
        {
          schlüsselKnoten.Clear();
        }

        navigatorSingleton.schemaMode = false;
        SchließeNavigator(false);
        base.Schließe(sender, e);
      }

      if (bProfClose)
      {
        if (Tool != null && Tool.IstProfilEditor)
        {
          // bProfClose is reset before Tool.Schließe, so the tool is closed only once if this
          // handler runs again.
          bProfClose = false;
          Tool.Schließe();
        }
      }
    }

    private void beendenToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Beende das ganze Zeugs und schreibe keine Profildaten
      bShutup = true;
      Schließe(sender, e);
    }

    /// <summary>
    /// Only the Speichern menu item skips every check. The Schließen item saves without asking, but
    /// only when ProfilGeändert is set. Any other sender, such as closing the window, asks first
    /// and continues only on Yes.
    /// </summary>
    private void SpeichereProfil(object sender, EventArgs e)
    {
      // TopMost is lifted while dialogs are shown and restored in finally, on early return or
      // exception too.
      bool topMost = TopMost;
      try
      {
        // Mauszeiger auf Warte schalten
        NavigatorForm.ZeigeWarteCursor(this, true);

        // Sperre das Vordergrund-Bleiben
        TopMost = false;

        Profil entry = null;

        // Besorge das Profil
        FindeProfil(explorerDialogBaum.Nodes, ref entry);
        // Without a profile in the tree there is nothing to save; finally still restores the
        // window state.
        if (entry == null)
        {
          return;
        }

        if (!object.Equals(sender, speichernToolStripMenuItem))
        {
          // Beim Schließen wird eine Abfrage durchgeführt
          if (!ProfilGeändert && object.Equals(sender, schliessenToolStripMenuItem))
          {
            return;
          }

          // Wollen Sie ihre Änderungen speichern?
          if (!object.Equals(sender, speichernToolStripMenuItem) &&
            !object.Equals(sender, schliessenToolStripMenuItem))
          {
            // No is the default button and also the result passed for a dismissed box, so anything
            // but Yes cancels the save.
            if (OKSTRAWerkzeug.MessageBoxShow(ProfilGeändert
              ? "Das angezeigte Profil wurde geändert. Wollen Sie die Änderungen speichern?"
              : "Wollen Sie das Profil speichern?",
              "Bitte bestätigen",
              MessageBoxButtons.YesNo,
              MessageBoxIcon.Question,
              MessageBoxDefaultButton.Button2,
              DialogResult.No) != DialogResult.Yes)
            {
              return;
            }
          }
        }

        string selFile = "";
        // If tool is null or the dialog is cancelled, selFile stays empty and ExportiereProfil
        // returns at once without writing.
        if (tool != null)
        {
          // Selektiere die Zieldatei
          selFile = tool.WähleDateiAus(
            "(Profildatei)",
            "Profil-Dateien (*.xml)|*.xml",
            "",
            true
          );

          // Wenn Abbrechen gewählt wird, nehme einen Leerstring
          if (selFile == null)
          {
            selFile = "";
          }
        }

        // Exportiere das Profil
        ZeigeStatustext("Speichere Profil...");
        ExportiereProfil(selFile, explorerDialogBaum.Nodes);

      }
      finally
      {
        // Vordergrund-Status wiederherstellen
        TopMost = topMost;

        // Mauszeiger zurücksetzen
        NavigatorForm.ZeigeWarteCursor(this, false);

        // Statusleiste löschen
        ZeigeStatustext("");
        ZeigeStatustext2("");
        FortschrittReset(true);
      }
    }

    // Die Export-Funktion
    private void ExportiereProfil(string file, TreeNodeCollection nodes)
    {
      // Profil-Knoten oder keine Datei => Ende
      if (nodes == null || nodes.Count <= 0 || file == null || file.Trim().Length == 0 ||
        File.Exists(file)
        && OKSTRAWerkzeug.MessageBoxShow("Wollen Sie die Datei überschreiben?",
        "Datei existiert",
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Question,
        DialogResult.No) == DialogResult.No)
      {
        // Returns without writing on an empty tree, a blank file name, or an existing file whose
        // overwrite the user declines; the short-circuit asks only when the file exists.
        return;
      }

      Profil entry = null;
      // FindeProfil returns the profile name and hands out the profile entry through the ref
      // parameter.
      string profName = FindeProfil(nodes, ref entry);

      // Kein Profil gefunden => Fehlermeldung, Ende
      if (entry == null)
      {
        OKSTRAWerkzeug.MessageBoxShow("Es wurde kein Profil gefunden, der Export wird abgebrochen.",
          "Kein Profil gefunden",
          MessageBoxButtons.OK,
          MessageBoxIcon.Hand,
          DialogResult.No);
        return;
      }

      // Wir nehmen zwei Blanks für eine Einrücktiefe
      string indent = "  ";

      // ind is the depth of the children of the root element; each deeper level adds another
      // indent, so an objektart inside objektarten inside paket gets three times two blanks, six
      // spaces.
      string ind = indent;

      // XML-Header ausgeben, Standardkodierung der XML-Datei ergibt sich aus der
      // Systemeinstellung (sollte de_DE sein).
      var sw = new StreamWriter(file, false, System.Text.Encoding.Default);

      // The same version string builds both the schemaLocation and the default namespace, so the
      // two always match.
      String profileVersion = "1.3";

      // The declared encoding comes from the same Encoding.Default the writer uses, so the
      // declaration matches the bytes written.
      sw.WriteLine("<?xml version=\"1.0\" encoding=\"" + System.Text.Encoding.Default.WebName + "\"?>");
      sw.WriteLine("<!-- Gespeichert am " + DateTime.Now.ToString("dd.MM.yyyy", new System.Globalization.CultureInfo("de-DE"))
        + ", OKSTRA-Profileditor " + Umgebung.GibEinstellung<string>(eEinstellung.text_Build)
        + ", (c) 2016-" + DateTime.Now.Year + " Beispielamt -->");
      sw.WriteLine("<profile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
      sw.WriteLine(ind + "xsi:schemaLocation=\"http://www.okstra.de/profile/" + profileVersion + " http://www.okstra.de/schema/profile/" + profileVersion + "/profil.xsd\"");
      sw.WriteLine(ind + "xmlns=\"http://www.okstra.de/profile/" + profileVersion + "\">");

      Version vs = entry.GibVersion();
      Fachmodell modell = vs.GibFachdatenmodell();
      sw.WriteLine(ind + "<profil name=\"" + profName + "\" modellversion=\"" + vs.GibText() + "\" modell=\"" + modell.GibName() + "\">");
      // Model and version objects are released with Vernichte right after use; the modelling kind
      // is read before the version is released.
      modell.Vernichte();
      // bUmlModelliert is read later by PrüfeSchema.
      bUmlModelliert = (vs.GibModellierung() == eModellierung.uml);
      vs.Vernichte();

      // Schemata
      List<TreeNode> schemas = FindeSchemata(nodes);

      // The first pass maps each object type name to whether it is selected, and to its tree node;
      // PrüfeEigenschaft reads both during the writing pass.
      oaGültigkeit = new Hashtable();
      oaSchemaNodes = new Hashtable();
      Version version = null;

      // Wir bauen die Gültigkeit der Objektarten auf
      foreach (TreeNode schemaNode in schemas)
      {
        // ErstelleNächsteEbene(1, node) is called on every node before its Nodes are read, in this
        // pass and all later ones.
        ErstelleNächsteEbene(1, schemaNode);

        // Für alle Classifier / die Tabellen 
        foreach (TreeNode item in schemaNode.Nodes)
        {
          ErstelleNächsteEbene(1, item);

          // Besorge das Profil
          object tag = item.Tag;
          ProfilEintrag entry1 = null;
          if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
          {
            entry1 = tag as ProfilEintrag;
            tag = entry1.Eintrag;
          }

          // Bearbeite Klassee
          if (NavigatorObjekt.PrüfeTyp(tag, typeof(Objektart)))
          {
            Objektart oa = tag as Objektart;
            // object.Equals also compares the boxed type, so only a Wert that is the int 1 counts
            // as selected.
            bool hasRef = object.Equals(entry1.Wert, 1);
            string oaName = oa.GibName();

            // Sichern
            oaGültigkeit[oaName] = hasRef;
            oaSchemaNodes[oaName] = item;

            // Bauen von Abhängigkeiten
            if (hasRef)
            {
              ArrayList supers = new ArrayList();

              // Wir setzen voraus, dass jedes Objektart-Schema komplett ist !!!
              GibSuperklassen(oa, ref supers);

              // Für die Verweisobjektart
              if (version == null)
              {
                // The version of the first selected type is kept and reused for every lookup by
                // name in this pass.
                version = oa.GibVersion();
              }

              // Super-Klassen neu definieren, wenn nicht instanzierbar
              foreach (String su in supers)
              {
                Objektart oa2 = Objektart.Gib(su, version);

                // A supertype is marked valid only if it is another type, is not instantiable and
                // has no entry yet; an entry recorded earlier is not overwritten here.
                if ((su != oaName) && (!oa2.IstInstanzierbar()) && (!oaGültigkeit.ContainsKey(su)))
                {
                  oaGültigkeit[su] = true;
                }
              }
            }
          }
        }
      }

      // The shared lookup version is released once the pass is over.
      if (version != null)
      {
        version.Vernichte();
      }
      version = null;

      // The progress bar advances one step per schema.
      Fortschrittmaximum = schemas.Count;
      FortschrittReset(true);

      ZeigeStatustext("Speichere Profil (Objektarten)...");

      // Und anschließend schreiben wir die Schemata
      keyTableList = new List<TreeNode>();
      foreach (TreeNode schemaNode in schemas)
      {
        Fortschritt(1);
        ErstelleNächsteEbene(1, schemaNode);

        // Wenn das Schema nicht ausgewählt oder gebraucht wird, weg
        if (!PrüfeSchema(schemaNode))
        {
          continue;
        }

        // The package name is the node text without the "Schema " prefix.
        String schemaName = schemaNode.Text.Replace("Schema ", "");
        // bPaketOpen true means the objektarten element has not been opened yet; it is opened at
        // the first type that passes PrüfeObjektart, so a package with none holds only its paket
        // tags.
        bool bPaketOpen = true;
        sw.WriteLine(ind + "<paket name=\"" + schemaName + "\">");

        // Für alle Classifier / die Tabellen 
        foreach (TreeNode item in schemaNode.Nodes)
        {
          ErstelleNächsteEbene(1, item);

          // Besorge das Profil
          object tag = item.Tag;
          ProfilEintrag entry1 = null;
          if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
          {
            entry1 = tag as ProfilEintrag;
            tag = entry1.Eintrag;
          }

          // Bearbeite Klassee
          if (NavigatorObjekt.PrüfeTyp(tag, typeof(Objektart)))
          {
            // Status setzen
            ZeigeStatustext2(schemaNode.Text + " : " + item.Text);
            Objektart oa = tag as Objektart;

            if (oa.IstSchluesseltabelle())
            {
              // Key tables are collected before PrüfeObjektart, so they reach the table section
              // even when not written as an object type here.
              keyTableList.Add(item);
            }

            if (!PrüfeObjektart(item, entry1, oa))
            {
              continue;
            }

            if (bPaketOpen)
            {
              bPaketOpen = false;
              sw.WriteLine(ind + indent + "<objektarten auswahl=\"alle\">");
            }

            // bTableNode false lets an unselected type be written in its short weg form.
            SchreibeObjektart(sw,
              ind + indent + indent,
              indent,
              item,
              entry1,
              oa,
              false,
              true
              );
          }
        } // Ende Bearbeite alle Elemente

        // Wenn Elemente hinzugefügt wurden, schließe das Paket
        if (!bPaketOpen)
        {
          // Closes objektarten only if it was opened for this package.
          sw.WriteLine(ind + indent + "</objektarten>");
        }

        // Das Paket ist immer noch noch offen und wird hier geschlossen
        sw.WriteLine(ind + "</paket>");
      } // Und schon wieder Ende für alle Items

      // Und wechseln gleich zu Schlüsseltabellen
      Fortschrittmaximum = keyTableList.Count;
      // Progress for the table section counts the collected key tables.
      FortschrittReset(true);
      ZeigeStatustext("Speichere Profil (Schlüsseltabellen)...");
      foreach (TreeNode table in keyTableList)
      {
        Fortschritt(1);
        ErstelleNächsteEbene(1, table);

        // Hole den Eintrag
        object tag = table.Tag;
        ProfilEintrag entry1 = null;
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
        {
          entry1 = tag as ProfilEintrag;
          tag = entry1.Eintrag;
        }

        // und die Objektart
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(Objektart)))
        {
          // Status setzen
          Objektart oa = tag as Objektart;
          // Extensible tables are written even when not selected, as long as PrüfeTabelle finds
          // value nodes to write.
          bool bErw = oa.IstErweiterbar();

          if (PrüfeTabelle(table, bErw))
          {
            if (bErw || object.Equals(entry1.Wert, 1))
            {
              sw.WriteLine(ind + "<tabelle name=\"" + oa.GibName() + "\">");
              // bTableNode true keeps SchreibeObjektart from using the short unselected form
              // inside a tabelle element.
              SchreibeObjektart(sw,
                ind + indent,
                indent,
                table,
                entry1,
                oa,
                true,
                true
                );
              sw.WriteLine(ind + "</tabelle>");
            }
          }
        }
      } // und die Schlüsseltabellen

      // KoordRefSys
      schemas = FindeKoordRefSys(nodes);
      // Each node's tag, once unwrapped, holds a list of eKoordRefSys values, and each value is
      // written by its text from Umgebung.GibTextZuWert.
      foreach (TreeNode kNode in schemas)
      {
        ErstelleNächsteEbene(1, kNode);

        // Hole den Eintrag
        object tag = kNode.Tag;
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
        {
          tag = (tag as ProfilEintrag).Eintrag;
        }

        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ArrayList)))
        {
          // Every listed system is written without a check against the standard.
          foreach (eKoordRefSys crs in (tag as ArrayList))
          {
            // Objekte im Profil immer ausschreiben
            String name = Umgebung.GibTextZuWert(eAufzaehlungen.KoordRefSys, (int)crs);
            sw.WriteLine(ind + "<koordrefsys name=\"" + name + "\"/>");
          }
        }
      } // und KoordRefSysListen

      //FbListen
      schemas = FindeFachbedeutungen(nodes);
      foreach (TreeNode fNode in schemas)
      {
        ErstelleNächsteEbene(1, fNode);

        // Hole den Eintrag
        object tag = fNode.Tag;
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
        {
          tag = (tag as ProfilEintrag).Eintrag;
        }

        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ArrayList)))
        {
          // Meaning lists are written by their version text, each in its own empty element.
          foreach (FblVersion fbl in (tag as ArrayList))
          {
            // Objekte im Profil immer ausschreiben
            sw.WriteLine(ind + "<fbliste name=\"" + fbl.GibText() + "\"/>");
          }
        }
      } // und fachbedeutungslisten

      sw.WriteLine(ind + "</profil>");
      sw.WriteLine("</profile>");
      // Closing the writer flushes the file before cleanup.
      sw.Close();

      // Aufräumen
      oaGültigkeit.Clear();
      // The shared tables are nulled after the export, so PrüfeEigenschaft only works during an
      // export.
      oaGültigkeit = null;
      oaSchemaNodes.Clear();
      oaSchemaNodes = null;
      keyTableList.Clear();
      keyTableList = null;
      // With the flag cleared, a later close from the Schließen menu item saves nothing more.
      ProfilGeändert = false;
    }

    // Rekursive Schreibroutine
    private void SchreibeObjektart(StreamWriter sw,
      string ind,
      string indent,
      TreeNode oaNode,
      ProfilEintrag entry, Objektart oa,
      bool bTableNode,
      bool bFull)
    {
      // Key tables get a werte block of their values instead of property elements.
      bool bTabl = oa.IstSchluesseltabelle();

      // Wenn nicht vorhanden, e.g. fehlt die Bedingung Hasref, ignoriere es
      bool bFalse = !object.Equals(entry.Wert, 1);
      // bFalse is true whenever Wert is not the int 1, i.e. the type is not selected in the
      // profile.
      string line;
      if (bFalse && !bTableNode)
      {
        // Das ist ätzend, Es gibt nur einen Qualifier weg=2 (verbergen) 
        // Wir setzen daher auf unterschlagen weg="1"
        line = ind + "<objektart name=\"" + oa.GibName() + "\" weg=\"1\"";
        // In the short form min is written only when above 0 and max only when bounded; for
        // example KardMin 0 and KardMax Int32.MaxValue give just name and weg. A negative KardMax
        // is also left out.
        if (entry.KardMin > 0)
        {
          line += " min=\"" + entry.KardMin.ToString() + "\"";
        }
        if (entry.KardMax >= 0 && entry.KardMax != Int32.MaxValue)
        {
          line += " max=\"" + entry.KardMax.ToString() + "\"";
        }
        sw.WriteLine(line + "/>");
        return;
      }

      if (!bTabl)
      {
        line = ind + "<objektart name=\"" + oa.GibName() + "\"";
        // Here min is written for any nonzero value, negative values included, unlike the short
        // form above.
        if (entry.KardMin != 0)
        {
          line += " min=\"" + entry.KardMin.ToString() + "\"";
        }
        if (entry.KardMax >= 0 && entry.KardMax != Int32.MaxValue)
        {
          line += " max=\"" + entry.KardMax.ToString() + "\"";
        }
        // Only properties that PrüfeEigenschaft reports as differing become child elements.
        sw.WriteLine(line + ">");

        // Eigenschaftenknoten
        foreach (TreeNode item in oaNode.Nodes)
        {
          ErstelleNächsteEbene(1, item);

          // Besorge das Profil
          object tag = item.Tag;
          ProfilEintrag entry1 = null;
          if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
          {
            entry1 = tag as ProfilEintrag;
            tag = entry1.Eintrag;
          }

          // Hole den Eintrag
          if (NavigatorObjekt.PrüfeTyp(tag, typeof(Eigenschaft)) && PrüfeEigenschaft(item))
          {
            SchreibeEigenschaft(sw, ind + indent, indent, item, entry1, tag as Eigenschaft);
          }
        }
        sw.WriteLine(ind + "</objektart>");
      }
      else
      {
        // A werte block is written only for extensible or selected tables that pass PrüfeTabelle;
        // auswahl is "alle" for extensible tables and "einige" otherwise.
        bool bErw = oa.IstErweiterbar();

        if ((bErw || !bFalse) && PrüfeTabelle(oaNode, bErw))
        {
          String werte = "<werte auswahl=\"" + (bErw ? "alle" : "einige") + "\">";
          sw.WriteLine(ind + werte);

          // Item-Knoten
          foreach (TreeNode item in oaNode.Nodes)
          {
            ErstelleNächsteEbene(1, item);

            // Besorge das Profil
            object tag = item.Tag;
            ProfilEintrag entry1 = null;
            if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
            {
              entry1 = tag as ProfilEintrag;
              tag = entry1.Eintrag;
            }

            // Hole den Eintrag
            if (NavigatorObjekt.PrüfeTyp(tag, typeof(Fachobjekt)))
            {
              // SchreibeFachobjekt gets the extensible, unselected and full flags to decide how
              // each value is written.
              SchreibeFachobjekt(sw, ind + indent, indent, item, entry1, tag as Fachobjekt, bErw, bFalse, bFull);
            }
          }

          sw.WriteLine(ind + "</werte>");
        }
      }
    }

    // Prüft Objekt-Schema
    private bool PrüfeSchema(TreeNode schNode)
    {
      // Returns true at the first selected object type, or, in UML models, at the first conceptual
      // type or key table; an empty schema returns false.
      foreach (TreeNode item in schNode.Nodes)
      {
        ErstelleNächsteEbene(1, item);

        // Besorge das Profil
        object tag = item.Tag;
        ProfilEintrag entry1 = null;
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
        {
          entry1 = tag as ProfilEintrag;
          tag = entry1.Eintrag;
        }

        // Hole den Eintrag
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(Objektart)))
        {
          // Klasse immer ausgeben
          if (object.Equals(entry1.Wert, 1))
          {
            return true;
          }

          // Die UML Klassen immer ausgeben
          if (bUmlModelliert)
          {
            Objektart oa = tag as Objektart;
            if (oa.IstKonzeptionell() || oa.IstSchluesseltabelle())
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    // Prüft Tables
    private bool PrüfeFachobjekte(TreeNode oaNode, bool bErweit)
    {
      // Returns true if the table is extensible and has any value node, or if any value node is
      // not selected; a table without value nodes returns false.
      ErstelleNächsteEbene(1, oaNode);

      // Item-Knoten
      foreach (TreeNode item in oaNode.Nodes)
      {
        ErstelleNächsteEbene(1, item);

        // Besorge das Profil
        object tag = item.Tag;
        ProfilEintrag entry1 = null;
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
        {
          entry1 = tag as ProfilEintrag;
          tag = entry1.Eintrag;
        }

        // Hole den Eintrag
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(Fachobjekt)))
        {
          if (bErweit || !object.Equals(entry1.Wert, 1))
          {
            return true;
          }
        }
      }

      return false;
    }

    // Prüft Tables
    private bool PrüfeTabelle(TreeNode oaNode, bool bErweit)
    {
      // Wenn eine erweiterbare Tabelle nicht vorhanden ist, ignoriere sie
      if (bErweit && NavigatorObjekt.PrüfeTyp(oaNode.Tag, typeof(ProfilEintrag)))
      {
        ProfilEintrag oEntry = oaNode.Tag as ProfilEintrag;
        if (oEntry.Wert.Equals(1))
        {
          return PrüfeFachobjekte(oaNode, bErweit);
        }
      }

      // The result always comes from PrüfeFachobjekte with the same extensible flag.
      return PrüfeFachobjekte(oaNode, bErweit);
    }

    // Prüft Klasse
    private bool PrüfeObjektart(TreeNode oaNode, ProfilEintrag oEntry, Objektart oa)
    {
      // A type counts as differing if it is unselected or has a bounded cardinality. Otherwise it
      // counts only if one of its properties differs. For example, KardMin 0 with KardMax 3
      // returns true.
      ErstelleNächsteEbene(1, oaNode);

      // Klassen immer ausgeben, wenn sie ausgewählt sind
      object tag = oaNode.Tag;
      ProfilEintrag entry1 = null;
      if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
      {
        entry1 = tag as ProfilEintrag;
        tag = entry1.Eintrag;
      }

      // Hole den Eintrag
      if (NavigatorObjekt.PrüfeTyp(tag, typeof(Objektart)))
      {
        if (!object.Equals(entry1.Wert, 1))
        {
          return true;
        }

        // Oder eine Kardinalität oder Unterschlagung von Referenz besteht
        if (entry1.KardMin != 0 || (entry1.KardMax >= 0 && entry1.KardMax != Int32.MaxValue))
        {
          return true;
        }
      }

      // Wenn eine Menge an Einträgen existiert, nimm sie ins Paket auf
      foreach (TreeNode item in oaNode.Nodes)
      {
        ErstelleNächsteEbene(1, item);

        // Besorge das Profil
        tag = item.Tag;
        entry1 = null;
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
        {
          entry1 = tag as ProfilEintrag;
          tag = entry1.Eintrag;
        }

        // Hole den Eintrag
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(Eigenschaft)) && PrüfeEigenschaft(item))
        {
          return true;
        }
      }

      return false;
    }

    // Prüft Eigenschaften
    private bool PrüfeEigenschaft(TreeNode eigNode)
    {
      ErstelleNächsteEbene(1, eigNode);

      // Klassen immer ausgeben, wenn sie ausgewählt sind
      object tag = eigNode.Tag;
      ProfilEintrag entry1 = null;
      if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
      {
        entry1 = tag as ProfilEintrag;
        tag = entry1.Eintrag;
      }

      // Referenz nicht erzeugen, wenn es verboten ist
      if (NavigatorObjekt.PrüfeTyp(tag, typeof(Eigenschaft)))
      {
        Eigenschaft eig = tag as Eigenschaft;
        // An unselected reference still counts when its target type is valid in oaGültigkeit or
        // the reference kind is NurKennungen or NurInstanzen.
        if (eig.GibTyp() == eTyp.Assoziation && !object.Equals(entry1.Wert, 1))
        {
          String name = eig.GibAssoziation().GibName();
          if (oaGültigkeit.ContainsKey(name) && (bool)oaGültigkeit[name])
          {
            return true;
          }

          if (entry1.Fachid.Equals(Verweistyp.NurKennungen)
            || entry1.Fachid.Equals(Verweistyp.NurInstanzen))
          {
            return true;
          }
        }

        // Kardinalität verändert ?
        ArrayList kard = eig.GibKardinalitaet();
        // kard holds the standard minimum and maximum as its first two items; any difference from
        // the profile entry counts as a change.
        if (!Equals(entry1.KardMin, ((int)kard[0])) || !Equals(entry1.KardMax, ((int)kard[1])))
        {
          return true;
        }

        // Ist der Länge anders besetzt
        eTyp et = eig.GibTyp();
        switch (et)
        {
          case eTyp.Ganzzahl:
          case eTyp.LangeGanzzahl:
          case eTyp.Zahl:
          case eTyp.Kommazahl:
            {
              // Upper and lower limits are compared on their first two items and only when both
              // sides are present.
              ArrayList temp = eig.GibObergrenze();
              if (entry1.Maximum != null && temp != null)
              {
                if (!object.Equals(entry1.Maximum[0], temp[0]) || !object.Equals(entry1.Maximum[1], temp[1]))
                {
                  return true;
                }
              }

              temp = eig.GibUntergrenze();
              if (entry1.Minimum != null && temp != null)
              {
                if (!object.Equals(entry1.Minimum[0], temp[0]) || !object.Equals(entry1.Minimum[1], temp[1]))
                {
                  return true;
                }
              }

              if (et == eTyp.Zahl || et == eTyp.Kommazahl)
              {
                // A profile MaxLaenge of Int32.MaxValue is treated as 0; for example MaxValue
                // against a standard length of 0 counts as equal.
                if ((entry1.MaxLaenge == int.MaxValue ? 0 : entry1.MaxLaenge) != eig.GibLaenge())
                {
                  return true;
                }

                if (entry1.MinLaenge != eig.GibLaengeMin())
                {
                  return true;
                }
              }
            }
            break;
          // Strings use the same unlimited-equals-0 rule for the maximum, and also compare the
          // minimum length and the pattern.
          case eTyp.ZEICHENKETTE:
            {
              // Special Fall für Zeichenketten
              int laenge = eig.GibLaenge();
              bool bLaengeAnders = entry1.MaxLaenge != laenge;
              if (bLaengeAnders && entry1.MaxLaenge == int.MaxValue && laenge == 0)
              {
                bLaengeAnders = false;
              }

              if (!object.Equals(entry1.MinLaenge, eig.GibLaengeMin()) ||
                bLaengeAnders ||
                !object.Equals(entry1.Muster, eig.GibMuster()))
              {
                return true;
              }
            }
            break;
        }
      }

      // Vielen Knoten prüfen, ob in OKSTRA vorhanden
      foreach (TreeNode item in eigNode.Nodes)
      {
        ErstelleNächsteEbene(1, item);

        // Besorge das Profil
        tag = item.Tag;
        entry1 = null;
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(ProfilEintrag)))
        {
          entry1 = tag as ProfilEintrag;
          tag = entry1.Eintrag;
        }

        // Datentyp immer ausgeben, wenn vorhanden
        // Prüfe, ob Datentypen vorhanden sind, die Teil sind
        if (NavigatorObjekt.PrüfeTyp(tag, typeof(Objektart)))
        {
          // Bei Datentypen muss ggf. die Spezialisierung abgefragt werden
          Objektart oa = tag as Objektart;

          // An unselected data type counts only if the first pass marked it valid.
          if (!object.Equals(entry1.Wert, 1))
          {
            String name = oa.GibName();
            if (oaGültigkeit.ContainsKey(name) && (bool)oaGültigkeit[name])
            {
              return true;
            }

            continue;
          }

          // Wenn der Datentyp instanzierbar ist, rege seine Subtypen an
          if (!oa.IstKonzeptionell())
          {
            continue;
          }

          // Ermittle die Super-Klassen des Datentyps
          TreeNode parent = eigNode;
          bool bFound = false;
          int oid = oa.GibOID();
          while (parent.Parent != null)
          {
            parent = parent.Parent;
            object tag1 = parent.Tag;

            if (NavigatorObjekt.PrüfeTyp(tag1, typeof(ProfilEintrag)))
            {
              tag1 = (tag1 as ProfilEintrag).Eintrag;
            }

            if (NavigatorObjekt.PrüfeTyp(tag1, typeof(Objektart)) && (tag1 as Objektart).GibOID() == oid)
            {
              bFound = true;
              break;
            }
          }

          // Wenn Datentyp nicht gefunden ist, prüfe und rege die Aufnahme an
          if (bFound || !PrüfeObjektart(item, entry1, oa))
          {
            continue;
          }

          return true;
        }

        if (!NavigatorObjekt.PrüfeTyp(tag, typeof(Fachobjekt)))
        {
          continue;
        }

        // Wenn es in OKSTRA Knoten gibt, nimm sie auf
        Fachobjekt fo = tag as Fachobjekt;

        // Suche in den OKSTRA-Schemas
        TreeNode schemaNode = oaSchemaNodes[fo.GibObjektartname()] as TreeNode;
        if (schemaNode == null)
        {
          continue;
        }

        foreach (TreeNode schemaItem in schemaNode.Nodes)
        {
          // Bei gefundener Eigenschaft ist Abbruch
          if (schemaItem.Text != item.Text)
          {
            continue;
          }

          ProfilEintrag entryOkstra = schemaItem.Tag as ProfilEintrag;

          // Sind die Einträge immer noch gleich ? Falls ja, wird nichts gemacht.
          if (object.Equals(entryOkstra.Wert, entry1.Wert))
          {
            break;
          }

          // Ist der Eintrag in OKSTRA belegt, weicht das Profil ab
          if (object.Equals(entryOkstra.Wert, 1))
          {
            return true;
          }

          break;
        }
      }

      // Nothing differed, so the property is left out of the file.
      return false;
    }
  }
}
