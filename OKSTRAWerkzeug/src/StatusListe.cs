/*
 * Bundles a sorted list with an object type, a flag, an extensibility switch and cardinality
 * bounds.
 */
using System;
using System.Collections;
using Oklabi_NET;

namespace OKSTRAWerkzeug
{
	internal sealed class StatusListe
	{
		SortedList m_liste;
		Objektart m_oa;
		bool m_flag;
		bool m_extend;
		int m_kmin;
		/// <summary>
		/// KardMin starts at 0, KardMax at Int32.MaxValue and Erweiterbar at false unless set.
		/// </summary>
		int m_kmax = Int32.MaxValue;

		public StatusListe(SortedList liste, Objektart oa, bool flag)
		{
			m_liste = liste;
			m_oa    = oa;
			m_flag  = flag;
		}

		public SortedList Liste                 { get { return m_liste; } set { m_liste = value; } }
		public Objektart Objektart              { get { return m_oa; } set { m_oa = value; } }
		public bool Flagge                      { get { return m_flag; } set { m_flag = value; } }
		public bool Erweiterbar                 { get { return m_extend; } set { m_extend = value; } }
		public int KardMin                      { get { return m_kmin; } set { m_kmin = value; } }
		public int KardMax                      { get { return m_kmax; } set { m_kmax = value; } }
	}
}
