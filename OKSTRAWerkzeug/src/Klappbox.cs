/*
 * Drop-down editor laid over one cell of the edited list row. Öffne decides from the cell's
 * context which values to offer, fills comboBox1, places itself on editierBox and shows itself.
 * The two combo events then write the choice straight back into the cell's sub-item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Oklabi_NET;
using Oklabi_NET_Forms;

namespace OKSTRAWerkzeug
{
	public partial class Klappbox : EditierFeld
	{
		private Type typ;

		public Klappbox()
		{
			InitializeComponent();
		}

		public Klappbox(Type typ)
		{
			this.typ = typ;
			InitializeComponent();
		}

		public override void Öffne(bool ändern)
		{
			if (SpalteSichtbar)
			{
				base.Öffne(ändern);

				ComboBox cb = comboBox1;
				cb.BackColor = hintergrundFarbe;

				Eigenschaft aSchema = null;
				Einstellung setting = null;
				// The field's Tag decides the schema source: an Eigenschaft is used directly, a
				// ProfilEintrag uses Attributschema, and anything else is read as an Einstellung.
				if (NavigatorObjekt.PrüfeTyp(editiertesFeld.Tag,typeof(Eigenschaft)))
					aSchema = editiertesFeld.Tag as Eigenschaft;
				else if (NavigatorObjekt.PrüfeTyp(editiertesFeld.Tag,typeof(ProfilEintrag)))
					aSchema = Attributschema;
				else setting = editiertesFeld.Tag as Einstellung;

				// Keys and long texts allow free typing; string values are offered in double
				// quotes, so a key abc appears as "abc", while integer keys appear bare.
				if (istLangtext || istSchlüssel)
				{
					cb.Items.Clear();
					if (istSchlüssel)
					{
						cb.DropDownStyle = ComboBoxStyle.DropDown;
						AnyType anyKennungen = editiertesObjekt.GibObjektart().GibKennungen();
						if (editiertesObjekt.GibObjektart().HatGanzzahlkennung())
							foreach (int wert in anyKennungen.Gib<int,System.Collections.ArrayList>())
								cb.Items.Add(wert.ToString());
						else
							foreach (string wert in anyKennungen.Gib<string,System.Collections.ArrayList>())
								cb.Items.Add("\""+wert+"\"");
					}
					else if (istLangtext)
					{
						cb.DropDownStyle = ComboBoxStyle.DropDown;
						foreach (string wert in editiertesAttribut.GibTabellenwerte().Gib<string,System.Collections.ArrayList>())
							cb.Items.Add("\""+wert+"\"");
					}
					cb.SelectedItem = editiertesFeld.SubItems[editiertePosition].Text;
				}
				else if ((aSchema != null && (eintragDatentyp == eTyp.BOOLEAN || aSchema.GibTyp() == eTyp.BOOLEAN)) ||
					    werteliste != null || 
					    (setting != null && (setting.Typ == eTyp.BOOLEAN || setting.Werte != null)))
				{
					cb.DropDownStyle = ComboBoxStyle.DropDownList;
					cb.Items.Clear();
					if (setting != null && setting.Werte != null) cb.Items.AddRange(editierteSetzung.Werte);
					else if (werteliste != null) cb.Items.AddRange(werteliste);
					else cb.Items.AddRange(new object[] {"Ja","Nein"});
					cb.SelectedItem = editiertesFeld.SubItems[editiertePosition].Text;
				}
				else return;

				Rectangle rec = editierBox;
				Left = rec.X;
				Top  = rec.Y;
				Height = rec.Height;
				Width = rec.Width;
				NavigatorFormTopMost.NachUnten();
				geöffnet = true;
				cb.Select();
				cb.Focus();
				base.Show();
			}
		}

		private void WähleAufzählungswert(object sender, System.EventArgs e)
		{
			// Writes the trimmed item text into the cell unless read-only; a cleared selection
			// (index -1) changes nothing.
			if (!nurLesen && comboBox1.SelectedIndex >= 0)
			{
				editiertesFeld.SubItems[editiertePosition].Text = comboBox1.SelectedItem.ToString().Trim();
			}
		}

		private void WähleWert(object sender, System.EventArgs e)
		{
			// Also fires while typing, so the cell follows each keystroke; empty text leaves the
			// cell unchanged.
			if (!nurLesen && comboBox1.Text != "")
			{
				editiertesFeld.SubItems[editiertePosition].Text = comboBox1.Text;
			}
		}
	}
}
