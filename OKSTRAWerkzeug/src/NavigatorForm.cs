/*
 * Serves as the base form for the tool's dialogs, combining input checks, close and cancel
 * tracking, help dispatch, hover tooltips and list selection helpers. The designer code wires
 * three events: Activated raises the static OnDialogAktiviert, FormClosing runs ExitKnopf, and
 * Closed runs DialogNachbehandlung. Closing takes one of two paths. Schließe saves through
 * Speichere and then closes, while BrichAb closes and marks the dialog as cancelled. Both set the
 * shared geschlossen flag before calling Close, so the FormClosing handler can tell their closes
 * apart from the user closing the window directly. Validation uses the ungültig field to skip
 * events from the text box that was just forced back into focus.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using OKSTRAWerkzeug;

using Oklabi_NET;
using SHDocVw;

namespace OKSTRAWerkzeug
{
  /// <summary>
  /// Diese Klasse repräsentiert die Basisform aller Dialoge.
  /// </summary>
  public partial class NavigatorForm : Form
  {
    protected HelpProvider hilfeAnbieter;

    /// <summary>
    /// Passes true, so the registration flag is set whenever the application is already marked
    /// active when the dialog is built.
    /// </summary>
    public NavigatorForm() : this(true)
    {
    }
    public NavigatorForm(bool ereignis)
    {
      //
      // Erforderlich für die Windows Form-Designer-Unterstützung
      //
      InitializeComponent();

      // Both conditions are read only once, here, so changing ApplikationIstAktiv later does not
      // affect dialogs that already exist; DialogNachbehandlung clears the flag again when the
      // form closes.
      if (applicationActive && ereignis)
      {
        speichernRegistriert = true;
      }
    }

    #region Felder
    /// <summary>
    /// so kann eine fertig gefüllter Dialog aufgefrischt werden.
    /// </summary>
    /// <param name="dialog"></param>
    public static void FrischeDialogAuf(NavigatorForm dialog)
    {
      // A null dialog is ignored instead of raising an exception.
      if (dialog != null)
      {
        dialog.Refresh();
      }
    }
    protected static Color aktivFarbe = Color.FromArgb(224, 255, 255);
    protected static Color inaktivFarbe = Color.FromArgb(240, 240, 240);
    public delegate void DialogAktiviert(Object sender, System.EventArgs e);
    public delegate void EintragGewählt(object sender, System.EventArgs e);
    /// <summary>
    /// Static, so a single subscription receives the activation of every NavigatorForm instance;
    /// BeiAktivierung raises it with the activated form as sender.
    /// </summary>
    public static event DialogAktiviert OnDialogAktiviert;
    protected System.Windows.Forms.ToolTip navigatorFormTip;
    private IContainer components;

    private bool speichernRegistriert;
    private bool geändert;

    /// <summary>
    /// Das zuletzt ungültige Control.
    /// </summary>
    Control ungültig;

    /// <summary>
    /// Farbe des Dialoghintergrundes.
    /// </summary>
    protected Color hintergrundFarbe = Control.DefaultBackColor;

    /// <summary>
    /// Dialog schon geschlossen ?
    /// </summary>
    private bool geschlossen;

    /// <summary>
    /// Dialog abgebrochen oder nicht ?
    /// </summary>
    private bool abgebrochen;

    /// <summary>
    /// Wenn unterbrechung true ist dann wurde die Esc-Taste gedrückt.
    /// </summary>
    bool escapeTaste;

    /// <summary>
    /// Starts as true, so dialogs are read-only unless a derived class clears it through NurLesen.
    /// </summary>
    bool nurLesen = true;

    /// <summary>
    /// Für das Herunterfahren der Umgebung.
    /// </summary>
    static SHDocVw.InternetExplorer iexplorer = null;
    static Process explorer = null;

    /// <summary>
    /// Zeigt an, ob die Anwendung aktiv ist.
    /// </summary>
    static private bool applicationActive = false;

    #endregion

    #region Eigenschaften
    /// <summary>
    /// So wird eingestellt, ob der Dialog aktiv ist oder nicht.
    /// </summary>
    public static bool ApplikationIstAktiv
    {
      // One static value is shared by all dialogs; the constructor reads it to decide whether
      // speichernRegistriert is set.
      get { return NavigatorForm.applicationActive; }
      set { NavigatorForm.applicationActive = value; }
    }

    public virtual string TypName
    {
      get
      {
        // Virtual, so derived dialogs can report another type name than the one GibOklabiTyp
        // derives from the form.
        return NavigatorObjekt.GibOklabiTyp(this);
      }
    }
    #endregion

    /// <summary>
    ///  Einstellen des Cursors für den gegebenen Dialog.
    /// </summary>
    /// <param name="dialog"></param>
    /// <param name="einschalten"></param>
    public static void ZeigeWarteCursor(NavigatorForm dialog, bool einschalten)
    {
      // A null dialog has no effect in either branch; the wait cursor stays until the caller calls
      // again with false.
      if (einschalten)
      {
        if (dialog != null)
        {
          dialog.Cursor = Cursors.WaitCursor;
        }
      }
      else
      {
        if (dialog != null)
        {
          dialog.Cursor = Cursors.Default;
        }
      }

    }
    /// <summary>
    /// Disposes the designer container, which owns the tooltip component, before the base form is
    /// released.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Eigenschaften
    protected bool NurLesen
    {
      get { return nurLesen; }
      set { nurLesen = value; }
    }

    /// <summary>
    /// Einbinden, Lesen und Einstellen einer abhängigen Dialogvariablen.
    /// </summary>
    public bool Geändert
    {
      get { return geändert; }
      set { geändert = value; }
    }
    #endregion

    /// <summary>
    /// Zeigt den Dialog an.
    /// </summary>
    public virtual void Zeige()
    {
      // A minimized window is restored first so the activated dialog becomes visible; normal and
      // maximized states are left as they are.
      if (WindowState == FormWindowState.Minimized)
      {
        WindowState = FormWindowState.Normal;
      }
      Activate();
      Refresh();
    }
    #region Prüfroutinen

    /// <summary>
    /// Routine zur Erzwingung einer Neueingabe durch Zurücksetzen des
    /// Fokusses.
    /// </summary>
    protected void ErzwingeNeueingabe(TextBox t)
    {
      // Das ungültige Control merken und erneut ansteuern
      ungültig = t;
      // Remembering the box lets Prüfe(sender, e) skip events from it while focus returns to it
      // for correction.
      GeheZu(t);
    }

    /// <summary>
    /// Allgemeine Prüfroutine einer Textbox, zustandig für den Dialog und
    /// das angepasste Control.
    /// </summary>
    protected virtual void Prüfe(object sender, System.EventArgs e)
    {
      // Events from the box just marked invalid are ignored; any other sender clears the mark and
      // runs the dialog-wide check. Example: box A is empty, so ungültig becomes A; an event from
      // A is skipped, and an event from box B resets ungültig to null and checks again.
      if (sender != ungültig)
      {
        ungültig = null;
        Prüfe();
      }
    }

    /// <summary>
    /// Prüfroutine der Textbox, zustajdig für den Dialog.
    /// </summary>
    protected virtual void Prüfe()
    {
    }
    /// <summary>
    /// Diese Prüfroutine stellt sicher, dass ein Textfeld nicht leer ist.
    /// </summary>
    /// <param name="t"></param>
    /// <param name="control"></param>
    /// <returns></returns>
    protected virtual bool PrüfeLeer(TextBox t, Object control)
    {
      // Only space characters are removed before the comparison, so "   " counts as empty; a value
      // of tabs or line breaks counts as filled.
      bool b = t.Text.Replace(" ", "") != "";
      if (!b)
      {
        // The warning box appears only when the check was triggered from a control other than t;
        // when t itself triggered it, the box just gets focus and selection back.
        if (t != control)
        {
          Fehlermeldung.Warnung("Bitte einen nicht leeren Wert angeben!");
        }
        ErzwingeNeueingabe(t);
      }
      return b;
    }
    /// <summary>
    /// Prüfung auf gültigen Ordner
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    protected virtual bool PrüfeVerzeichnis(TextBox t)
    {
      // Never throws: every exception from ValidiereOrdner becomes a warning and a false result,
      // and unlike PrüfeLeer the box does not get focus back.
      bool gültig = true;
      string pfad = t.Text;
      try
      {
        if (!ValidiereOrdner(pfad))
        {
          throw new Exception(pfad + " existiert nicht");
        }
      }
      catch (Exception ex)
      {
        // For the tool's own Ausnahme type the text from GibMeldungstext is shown; for any other
        // exception its Message is shown.
        Fehlermeldung.Warnung(NavigatorObjekt.PrüfeTyp(ex, typeof(Ausnahme)) ? (ex as Ausnahme).GibMeldungstext() : ex.Message);
        gültig = false;
      }
      return gültig;
    }
    #endregion

    /// <summary>
    /// Prüft, ob der angegebene Ordner gültig ist.
    /// Siehe auch http://msdn.microsoft.com/de-de/library/c94tws47(0d51769c-e97e-4b10-9562-e22381cffb2a,Combined).aspx
    /// </summary>
    /// <param name="pfad">Ordner, dessen Gültigkeit zu prüfen ist.</param>
    /// <returns>True, falls der Ordner existiert, sonst false.</returns>
    protected virtual bool ValidiereOrdner(string pfad)
    {
      bool gültig = false;
      // The default reason covers both a missing folder and DirectoryNotFoundException; each catch
      // below swaps in a more specific reason.
      string grund = "existiert nicht";
      // An empty string is rejected before DirectoryInfo is built, with a message of its own.
      if (pfad == "")
      {
        throw new Exception("Kein Ordner angegeben.");
      }
      try
      {
        // Exists is false both for a missing path and for a path that names a file, so a file path
        // is reported with "existiert nicht".
        gültig = new DirectoryInfo(pfad).Exists;
      }
      catch (DirectoryNotFoundException) { }
      catch (ArgumentException)
      {
        grund = "enthält ungültige Zeichen";
      }
      catch (PathTooLongException)
      {
        grund = "ist zu lang";
      }
      catch (SecurityException)
      {
        grund = "ist geschützt";
      }
      // Either returns true or throws; the message is the path plus the reason, for example
      // "X:\fehlt existiert nicht.".
      if (!gültig)
      {
        throw new Exception(pfad + " " + grund + ".");
      }
      return gültig;
    }

    /// <summary>
    /// Setzt den Fokus und selektiert den Text.
    /// </summary>
    /// <param name="t"></param>
    protected void GeheZu(TextBox t)
    {
      // The text is selected before focusing, so the next keystroke replaces the whole invalid
      // entry.
      t.Select(0, t.Text.Length);
      t.Focus();
    }

    /// <summary>
    /// TesteIntervall stellt fest, ob der in einer Textbox eingegebene Wert 
    /// im angegebenen Intervall liegt.
    /// </summary>
    /// <param name="t">Name der Textbox.</param>
    /// <param name="min">Untergrenze des Intervalls.</param>
    /// <param name="max">Obergrenze des Intervalls.</param>
    /// <returns>true, falls der Wert im definierten Intervall liegt, sonst false.</returns>
    protected bool TesteIntervall(TextBox t, double min, double max, out double val)
    {
      string feldWert = t.Text;
      if (feldWert == null || feldWert.Length == 0)
      {
        val = 0.0;
        return false;
      }
      try
      {
        val = Convert.ToDouble(feldWert);
        return val <= max && val >= min;
      }
      catch
      {
        val = double.NaN;
        return false;
      }
    }

    /// <summary>
    /// Schließe calls this hook before it closes, so a derived dialog saves its input here; BrichAb
    /// never calls it.
    /// </summary>
    protected virtual void Speichere(Object o, System.EventArgs a)
    {
      // Standardvariante ist Leerer Rumpf : nichts tun.
    }

    /// <summary>
    /// Dialog ist schon geschlossen ?
    /// </summary>
    public bool Geschlossen
    {
      get { return geschlossen; }
      set { geschlossen = value; }
    }

    /// <summary>
    /// Dialog ist abgebrochen ?
    /// </summary>
    public bool Abgebrochen
    {
      get { return abgebrochen; }
      set { abgebrochen = value; }
    }

    /// <summary>
    /// Schließt den Dialog.
    /// </summary>
    /// <param name="o"></param>
    /// <param name="a"></param>
    protected virtual void Schließe(Object o, System.EventArgs a)
    {
      // Saving runs even when geschlossen is already set, because it comes before the check.
      Speichere(o, a);
      try
      {
        if (!geschlossen)
        {
          // The flag is set before Close because Close raises FormClosing; without it, ExitKnopf
          // would treat this regular close as a cancel.
          geschlossen = true;
          Close();
        }
      }
      catch (Exception e)
      {
        // Failures during closing are only written to the log at debug level, not shown to the
        // user.
        MeldeProblem("(schliessen)", "Schließe", e);
      }
    }

    /// <summary>
    /// Brecht den Dialog ab.
    /// </summary>
    /// <param name="o"></param>
    /// <param name="a"></param>
    protected virtual void BrichAb(Object o, System.EventArgs a)
    {
      try
      {
        if (!geschlossen)
        {
          // Both flags are set before Close, so ExitKnopf finds geschlossen set and does nothing;
          // callers read Abgebrochen afterwards to tell a cancel from a regular close.
          geschlossen = true;
          abgebrochen = true;
          Close();
        }
      }
      catch (Exception e)
      {
        MeldeProblem("(schliessen)", "BrichAb", e);
      }
    }

    private void MeldeProblem(string diagnose, String ort, Exception ex)
    {
      // The entry names the dialog type, the method passed as ort and the exception's full type
      // name, but not its message.
      Protokoll.Schreibe("Beim Bearbeiten " + diagnose + " eines Dialoges vom Typ " 
        + NavigatorObjekt.GibOklabiTyp(this) + " ist in der Methode " + ort + " eine Ausnahme vom Typ " 
        + ex.GetType().FullName + " aufgetreten.", Protokoll.Ebene.Debug);
    }

    /// <summary>
    /// Behandelt das Schließen des Dialogs (Abbrechen).
    /// </summary>
    /// <param name="o"></param>
    /// <param name="e"></param>
    protected virtual void ExitKnopf(object o, FormClosingEventArgs e)
    {
      // Only a close that did not come through Schließe or BrichAb, such as the window's close
      // box, reaches BrichAb here, so it counts as a cancel; the closing itself is never stopped.
      if (!geschlossen)
      {
        BrichAb(o, e);
      }
    }
    private void DialogNachbehandlung(Object sender, System.EventArgs e)
    {
      // Die Nachbehandlung bei Wechsel der Software 
      // (Übergang des Dialogs in den Hintergrund)
      lock (this)
      {
        // The lock is held on the form itself around the reset of the registration flag.
        if (speichernRegistriert)
        {
          speichernRegistriert = false;
        }
      }
    }

    /// <summary>
    /// The help target is the form of the sender: a menu item gives its main menu's form and a
    /// button gives FindForm. A null sender or any other sender type passes a null form to
    /// StarteHilfe.
    /// </summary>
    protected virtual void Hilf(Object o, System.EventArgs a)
    {
      System.Windows.Forms.Form f = null;
      if (o != null)
      {
        System.Type t = o.GetType();
        if (t == typeof(MenuItem) || t.IsSubclassOf(typeof(MenuItem)))
        {
          f = ((MenuItem)o).GetMainMenu().GetForm();
        }
        else if (t == typeof(Button) || t.IsSubclassOf(typeof(Button)))
        {
          f = ((Button)o).FindForm();
        }
      }
      StarteHilfe(f, null);
    }

    /// <summary>
    /// Wenn kontexthilfe aktiv ist, dann kommt diese Ereignisroutine.
    /// </summary>
    protected virtual void KontextHilfe(Object sender, HelpEventArgs hlpevent)
    {
      // Form is tested before Control because Form derives from Control; in the Control branch the
      // control itself is passed along so the help can refer to it.
      if (sender != null)
      {
        try
        {
          System.Type t = sender.GetType();
          if (t == typeof(Form) || t.IsSubclassOf(typeof(Form)))
          {
            StarteHilfe((Form)sender, null);
          }
          else if (t == typeof(MenuItem) || t.IsSubclassOf(typeof(MenuItem)))
          {
            // Ableiten des Hilfedokuments aus dem Menu
            StarteHilfe(((MenuItem)sender).GetMainMenu().GetForm(), null);
          }
          else if (t == typeof(Control) || t.IsSubclassOf(typeof(Control)))
          {
            // Das betreffende Control herausfinden 
            Control control = (Control)sender;
            Form form = control.FindForm();
            StarteHilfe(form, control);
          }
        }
        catch
        {
          // Any failure while starting the help shows a generic error and clears the explorer
          // process field.
          Fehlermeldung.Fehler("Beim Anzeigen der Hilfe ist ein Fehler aufgetreten.");
          explorer = null;
        }
      }
    }

    /// <summary>
    /// Zeigt das Hilfedokument des Programms (im Profileditor dessen eigenes) über das Werkzeug an.
    /// </summary>
    protected void StarteHilfe(Form form, Control control)
    {
      OKSTRAWerkzeug tool = form as OKSTRAWerkzeug ?? Navigator.GibNavigator.Tool;
      if (tool != null)
        tool.Öffne_Hilfe(control ?? (object)form, EventArgs.Empty, tool.IstProfilEditor ? "Profileditor.htm" : "OKSTRAWerkzeug.htm");
    }

    private static void OnIEQuit()
    {
      // Den Arbeitsbereich freigeben
      iexplorer = null;
    }

    /// <summary>
    /// Da die OKABLI-Kameraden nicht mit normalen Namen zurechtkommen, so werden 
    /// Umlaute und "ß" mit "_" vertauscht.
    /// </summary>
    public string TrimName(string name)
    {
      // Each umlaut and "ß" becomes exactly one underscore, so the length is kept; for example
      // "Größe" becomes "Gr__e".
      name = name.Replace("ä", "_").Replace("ö", "_").Replace("ü", "_").Replace("ß", "_");
      return name.Replace("Ä", "_").Replace("Ö", "_").Replace("Ü", "_");
    }
    /// <summary>
    /// Im Falle der Aktivierung wird hier das Ereignis OnDialogAktiviert ausgelöst.
    /// </summary>
    private void BeiAktivierung(Object sender, System.EventArgs e)
    {
      // The null test covers the case of no subscriber, where raising the event would throw.
      if (NavigatorForm.OnDialogAktiviert != null)
      {
        OnDialogAktiviert(sender, e);
      }
    }

    /// <summary>
    /// Tooltips are updated only while no mouse button is held, so dragging or selecting leaves
    /// them unchanged; the hovered node's Tag is passed on, or null when the pointer is over empty
    /// space.
    /// </summary>
    protected virtual void TreeViewMouseMove(object sender, MouseEventArgs e)
    {
      // Nur prüfen, falls die Maustaste nicht gedrückt ist
      if (e.Button == MouseButtons.None)
      {
        TreeView baum = (TreeView)sender;
        TreeNode node = baum.GetNodeAt(e.X, e.Y);
        SetzeToolTip(baum, node != null ? node.Tag : null, GibToolTipVorgabe(baum), e.X, e.Y);
      }
    }
    protected virtual void ListViewMouseMove(object sender, MouseEventArgs e)
    {
      // Nur prüfen, falls die Maustaste nicht gedrückt ist
      if (e.Button == MouseButtons.None)
      {
        // Beim Maus Hovering über einem Item in einer ListView wird ein ToolTip
        // angezeigt, wenn dessen Tag nicht leer ist
        ListView liste = (ListView)sender;
        ListViewItem item = liste.GetItemAt(e.X, e.Y);
        SetzeToolTip(liste, item != null ? item.Tag : null, GibToolTipVorgabe(liste), e.X, e.Y);
      }
    }
    protected virtual string GibToolTipVorgabe(Control control)
    {
      // The control's Tag becomes the default tip only when it is exactly a string; a null Tag or
      // any other type gives "".
      if (control.Tag == null || control.Tag.GetType() != typeof(string))
      {
        return "";
      }
      return (string)control.Tag;
    }
    protected virtual void SetzeToolTip(Control control, Object obj, string vorgabe, int ix, int iy)
    {
      // The base implementation builds the tip from vorgabe alone; overrides receive the hovered
      // item's Tag and the mouse position.
      string tip = vorgabe;
      string tip0 = navigatorFormTip.GetToolTip(control);
      if (tip0 != tip)
      {
        // Falls sich der ToolTip geaendert hat, sollte er von der Anzeige
        // verschwinden und dann neu angezeigt werden
        navigatorFormTip.SetToolTip(control, tip);
      }
    }

    protected virtual void MarkiereAlles(ListView view)
    {
      if (view != null)
      {
        view.Focus();
        // BeginUpdate and EndUpdate hold back repainting while many items change; only unselected
        // items are touched, so already selected ones raise no change events.
        view.BeginUpdate();
        foreach (ListViewItem item in view.Items)
        {
          if (!item.Selected)
          {
            item.Selected = true;
          }
        }
        view.EndUpdate();
      }
    }
    /// <summary>
    /// Each item's selection is flipped, so selected and unselected items swap.
    /// </summary>
    protected virtual void KehreMarkierungUm(ListView view)
    {
      if (view != null)
      {
        view.Focus();
        view.BeginUpdate();
        bool sel;
        foreach (ListViewItem item in view.Items)
        {
          sel = item.Selected;
          item.Selected = !sel;
        }
        view.EndUpdate();
      }
    }

    protected virtual void ÖffneInfo(Object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Füllt die anzuzeigenden Zellen einer ListView aus, um eine gleichmäßige Anzeige zu erzeugen.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ListViewLayout(object sender, System.Windows.Forms.LayoutEventArgs e)
    {
      // The handler forces an immediate repaint of the list whenever its layout changes.
      ListView liste = (ListView)sender;
      liste.Refresh();
    }
    /// <summary>
    /// Füllt die anzuzeigenden Zellen einer ListView aus, um eine gleichmäßige Anzeige zu erzeugen.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void PanelLayout(object sender, System.Windows.Forms.LayoutEventArgs e)
    {
      Panel liste = (Panel)sender;
      liste.Refresh();
    }
    protected void DateiverweisLinkClicked(object sender, LinkClickedEventArgs e)
    {
      // Target image should open locally or on the web.
      try
      {
        // An empty link text is ignored; otherwise the text goes to Process.Start so the system
        // opens it with its associated program, and any failure is shown as a warning with the
        // exception message.
        if (e.LinkText.Length > 0)
        {
          Process.Start(e.LinkText);
        }
      }
      catch (Exception ex)
      {
        Fehlermeldung.Warnung("Beim Öffnen des Verweises auf " + e.LinkText + " ist ein Fehler aufgetreten. Die Meldung lautet:\n" + ex.Message);
      }
    }

    #region Eigenschaften

    public bool Unterbrechung
    {
      set { this.escapeTaste = value; }
      get { return escapeTaste; }
    }
    #endregion

    #region Vom Windows Form-Designer generierter Code
    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung. 
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      // 
      // navigatorFormTip
      // 
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigatorForm));
      this.navigatorFormTip = new System.Windows.Forms.ToolTip(this.components);
      this.hilfeAnbieter = new System.Windows.Forms.HelpProvider();
      this.SuspendLayout();
      // 
      // navigatorForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
      this.ClientSize = new System.Drawing.Size(292, 273);
      this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "NavigatorForm";
      this.Closed += new System.EventHandler(this.DialogNachbehandlung);
      this.Activated += new System.EventHandler(this.BeiAktivierung);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExitKnopf);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.KontextHilfe);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
