/*
 * Keeps a static table of dialogs so that all registered ones can be put on top of other windows,
 * or released from that, together. The constructor registers each new instance, and Dispose
 * removes it again. NachOben and NachUnten both go through SchalteUm, which sets TopMost on every
 * visible dialog in the table. While doing so it drops entries whose dialogs have already been
 * disposed. The public Registriere and Entferne also accept NavigatorForm instances of other
 * kinds.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace OKSTRAWerkzeug
{
	/// <summary>
	/// Summary description for NavigatorFormTopMost.
	/// </summary>
	public class NavigatorFormTopMost : NavigatorForm
	{
		private IContainer components;
		/// <summary>
		/// Keyed and valued by the dialog itself, and created on the first registration.
		/// </summary>
		private static Hashtable dialogTabelle;
		
		public NavigatorFormTopMost() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Dialog in der Dialogtabelle verwalten
			Registriere(this);
		}

		public static void Registriere(NavigatorForm dialog) 
		{
			// Before the first registration the table is null, which Entferne and SchalteUm treat
			// as empty.
			if (dialogTabelle == null)
				dialogTabelle = new Hashtable();
			lock (dialogTabelle.SyncRoot)
				if (!dialogTabelle.Contains(dialog))
					dialogTabelle[dialog] = dialog;
		}

		public static void Entferne(NavigatorForm dialog) 
		{
			if (dialogTabelle != null)
				lock (dialogTabelle.SyncRoot)
					if (dialogTabelle.Contains(dialog))
						dialogTabelle.Remove(dialog);
		}

		public static void NachUnten()
		{
			SchalteUm(false);
		}
		public static void NachOben()
		{
			SchalteUm(true);
		}
		protected override void Dispose(bool disposing)
		{
			// The dialog leaves the table before the base disposal, whether or not disposing is
			// true.
			Entferne(this);
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
          this.SuspendLayout();
          // 
          // navigatorFormTopMost
          // 
          this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
          this.ClientSize = new System.Drawing.Size(292, 273);
          this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.Name = "NavigatorFormTopMost";
          this.ResumeLayout(false);

		}
		#endregion

		private static void SchalteUm(bool wert) 
		{
			if (dialogTabelle != null)
				lock (dialogTabelle.SyncRoot) {
					ArrayList toRemove = null;
					IDictionaryEnumerator mitarbeiter = dialogTabelle.GetEnumerator();
					while (mitarbeiter.MoveNext()) {
						NavigatorForm dialog = (NavigatorForm) mitarbeiter.Value;
						// Disposed dialogs are collected in a separate list and removed after the
						// loop, because a Hashtable cannot be changed while it is being
						// enumerated; dialogs that are not visible keep their current TopMost
						// value.
						if (dialog.IsDisposed) {
							if (toRemove == null)
								toRemove = new ArrayList();
							toRemove.Add(dialog);
						}	 
						else if (dialog.Visible)
							dialog.TopMost = wert;
					}
					if (toRemove != null)
					foreach (object remove in toRemove)
						dialogTabelle.Remove(remove);
				}
		}
	}
}
