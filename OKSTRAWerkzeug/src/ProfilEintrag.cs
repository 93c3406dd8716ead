/*
 * Holds the data behind one navigator tree node: the model object, its kind, the selected value,
 * cardinalities, length and pattern limits. It also carries the check results that Prüfung writes
 * into ZuPrüfen, Diagnose and Benutzt.
 */
using System;
using System.Collections;
using Oklabi_NET;

namespace OKSTRAWerkzeug
{
	public class ProfilEintrag
	{
		private ProfilEintrag m_entry;
		private EintragArt m_ea;
		private EigenschaftProperty m_eprop;
		private object m_obj;
		private object m_wert;
		private bool m_flag;
		private bool m_check;
		private ArrayList minimum;
		private ArrayList maximum;
		private int m_kmin = -1;
		private int m_kmax = -1;
		private string m_diag = "";
		/// <summary>
		/// Starts true, so entries the data type check never reaches count as used.
		/// </summary>
		private bool m_used = true;
		private string muster = "";
		private int m_minLng = -1;
		private int m_maxLng = -1;
		/// <summary>
		/// Prüfung treats beides, like NurKennungen, as identifiers permitted.
		/// </summary>
		private Verweistyp m_fachid = Verweistyp.beides;

		/// <summary>
		/// Every constructor chains to the five-argument one, so the -1 field defaults are replaced
		/// by 0 and Int32.MaxValue unless other bounds are passed.
		/// </summary>
		public ProfilEintrag(object obj, EintragArt ea) : this(obj, ea, false, 0, Int32.MaxValue)
		{
		}

		/// <summary>
		/// Runs after the chained constructor, so p overwrites any Property derived from the kind.
		/// </summary>
		public ProfilEintrag(object obj, EintragArt ea, EigenschaftProperty p, ProfilEintrag entry) : this(obj, ea, false, 0, Int32.MaxValue)
		{
			m_entry = entry;
			m_eprop = p;
		}

		public ProfilEintrag(object obj, EintragArt ea, bool bFlag) : this(obj, ea, bFlag, 0, Int32.MaxValue)
		{
		}

		public ProfilEintrag(object obj, EintragArt ea, bool bFlag, int mi, int ma)
		{
			m_ea   = ea;
			m_obj  = obj;
			m_flag = bFlag;
			m_kmin = mi;
			m_kmax = ma;
			// Entries of kind KardMax or KardMin get their Property (maxKard or minKard)
			// automatically.
			if(ea == EintragArt.KardMax)
				m_eprop = EigenschaftProperty.maxKard;
			else if(ea == EintragArt.KardMin)
				m_eprop = EigenschaftProperty.minKard;
		}

		public ProfilEintrag Besitzer           { get { return m_entry; } set { m_entry = value; } }
		public EintragArt Typ                   { get { return m_ea; } set { m_ea = value; } }
		public EigenschaftProperty Property     { get { return m_eprop; } set { m_eprop = value; } }
		public object Eintrag                   { get { return m_obj; } set { m_obj = value; } }
		public object Wert                      { get { return m_wert; } set { m_wert = value; } }
		public int KardMin                      { get { return m_kmin; } set { m_kmin = value; } }
		public int KardMax                      { get { return m_kmax; } set { m_kmax = value; } }

		public bool Modifiziert
		{
			get { return m_flag; }
			set
			{
				m_flag = value;
				// Only setting true with an edited profile present marks the profile as changed;
				// setting false never clears ProfilGeändert.
				if(m_flag && Navigator.EditiertesProfil != null)
					Navigator.GibNavigator.ProfilGeändert = true;
			}
		}

		public bool ZuPrüfen                    { get { return m_check; } set { m_check = value; } }
		public string Diagnose                  { get { return m_diag; } set { m_diag = value; } }
		public bool Benutzt                     { get { return m_used; } set { m_used = value; } }
		public ArrayList Minimum                { get { return minimum; } set { minimum = value; } }
		public ArrayList Maximum                { get { return maximum; } set { maximum = value; } }
		public string Muster                    { get { return muster; } set { muster = value; } }
		public int MaxLaenge                    { get { return m_maxLng; } set { m_maxLng = value; } }
		public int MinLaenge                    { get { return m_minLng; } set { m_minLng = value; } }
		public Verweistyp Fachid                { get { return m_fachid; } set { m_fachid = value; } }
	}
}
