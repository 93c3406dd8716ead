/*
 * Dialog for typing one point or a line of coordinates into a two-column grid. The constructor
 * picks the mode and window size. After the dialog closes the caller runs Validiere, which parses
 * the grid into Lage for a point or into Verlauf for a line, and a cancel sets a flag that makes
 * Validiere fail.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Oklabi_NET;
using System.Collections;

namespace OKSTRAWerkzeug
{
	public partial class KoordinatenEingabe : NavigatorForm
	{
		/// <summary>
		/// Punkt and Linie always set both flags together, so exactly one mode is active.
		/// </summary>
		private bool punkt = true;
		private bool linie;
		private bool cancel;
		private Koordinate lage = Koordinate.Erzeuge(-9999.0,-9999.0);
		private ArrayList verlauf;

		public KoordinatenEingabe(string name, bool line)
		{
			InitializeComponent();
			Text = "Koordinaten "+name;
			Linie = line;
			if (punkt)
			{
				Size = new Size(251,117);
				dataGridView1.ScrollBars = ScrollBars.None;
			}
			else 
			{
				Size = new Size(267,235);
			}
		}

		public bool Punkt
		{
			get { return punkt; }
			set { punkt = value; linie = !value; }
		}

		public bool Linie
		{
			get { return linie; }
			set { linie = value; punkt = !value; }
		}

		public Koordinate Lage
		{
			get { return lage; }
			set { lage = value; }
		}

		public ArrayList Verlauf
		{
			get { return verlauf; }
			set { verlauf = value; }
		}

		/// <summary>
		/// Returns false after cancel, on an empty grid or on unparsable text; a point with a
		/// missing Hochwert returns true with Lage left null.
		/// </summary>
		public bool Validiere()
		{
			if (cancel) return false;

			if (punkt)
			{
				lage = null;
				if (dataGridView1.RowCount == 0 || dataGridView1.Rows[0].Cells.Count != 2) return false;
				try
				{
					double rw = -9999.0;
					double hw = -9999.0;
					object ow = dataGridView1.Rows[0].Cells[0].Value;
					// A comma is read as a decimal point under invariant culture, so "3,5" gives
					// 3.5.
					string s = ow == null ?  "" : ow.ToString().Trim().Replace(",",".");
					if (s.Length > 0)
					{
						rw = double.Parse(s, CultureInfo.InvariantCulture);
						ow = dataGridView1.Rows[0].Cells[1].Value;
						s = ow == null ?  "" : ow.ToString().Trim().Replace(",",".");
						if (s.Length > 0)
						{
							hw = double.Parse(s, CultureInfo.InvariantCulture);
							lage = Koordinate.Erzeuge(rw,hw);
						}
					}
					return true;
				}
				catch (Exception ex)
				{
					string msg = ex.Message;
				}
			}
			else if (linie)
			{
				if (dataGridView1.RowCount == 0 || dataGridView1.Rows[0].Cells.Count != 2) return false;
				try
				{
					int i = 0;
					// Rows whose Rechtswert or Hochwert is empty, such as the blank new-entry row,
					// are skipped, so Verlauf can hold fewer points than the grid has rows.
					verlauf = new ArrayList(dataGridView1.RowCount);
					for ( ; i < dataGridView1.RowCount; i++)
					{
						double rw = -9999.0;
						double hw = -9999.0;
						object ow = dataGridView1.Rows[i].Cells[0].Value;
						string s = ow == null ?  "" : ow.ToString().Trim().Replace(",",".");
						if (s.Length > 0)
						{
							rw = double.Parse(s, CultureInfo.InvariantCulture);
							ow = dataGridView1.Rows[i].Cells[1].Value;
							s = ow == null ?  "" : ow.ToString().Trim().Replace(",",".");
							if (s.Length > 0)
							{
								hw = double.Parse(s, CultureInfo.InvariantCulture);
								verlauf.Add(Koordinate.Erzeuge(rw,hw));
							}
						}
					}
					return true;
				}
				catch (Exception ex)
				{
					string msg = ex.Message;
				}
			}
			// A parse failure in either mode falls through to here; in point mode Lage is then
			// null.
			return false;
		}

		protected override void Schließe(object sender, EventArgs e)
		{
			cancel = false;
			base.Schließe(sender, e);
		}

		protected override void BrichAb(object sender, EventArgs e)
		{
			cancel = true;
			base.BrichAb(sender, e);
		}
	}
}
