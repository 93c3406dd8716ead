/*
 * Gives one Fachobjekt the identifiers it needs when written to the database: the GML id from its
 * InternId attribute and a numeric object ID. With useInternalId, the object ID is the object's
 * own identifier. Otherwise the first object of a run reserves a block of sequence values for the
 * whole Datenbestand through NextOid and stores the first value in DBMetadaten.NächsteKennung.
 * Later objects take their ID from meta.InkrementiereKennung, so the same DBMetadaten must be
 * passed for the whole run.
 */
using System;

using Oklabi_NET;

namespace OKSTRAPlugin
{
    class FoIdentifizierer
    {
        private static string okstraId = "OKSTRA_ID";
        private static string internId = "InternId";

        private Fachobjekt fachObjekt;
        private string gmlId;
        private long objektOid;
        private bool oklabiOid;

        public static string OkstraId { get { return okstraId; } }

        public static string InternId { get { return internId; } }

        public Fachobjekt FachObjekt { get { return fachObjekt; } }

        public string GmlId { get { return gmlId; } }

        public long ObjektOid { get { return objektOid; } }

        public bool OklabiOid { get { return oklabiOid; } set { oklabiOid = value; } }

        private FoIdentifizierer()
        {
        }

        /// <summary>
        /// Same as the constructor below with useInternalId false; tabname is not passed on.
        /// </summary>
        public FoIdentifizierer(DBVerbindung verb, DBMetadaten meta, Fachobjekt fObj, string tabname, bool bGuid, string enc)
        {
            init(verb, meta, fObj, bGuid, enc, false);
        }

        public FoIdentifizierer(DBVerbindung verb, DBMetadaten meta, Fachobjekt fObj, string tabname, bool bGuid, string enc, bool useInternalId)
        {
            init(verb, meta, fObj, bGuid, enc, useInternalId);
        }

        private void init(DBVerbindung verb, DBMetadaten meta, Fachobjekt fObj, bool bGuid, string enc, bool useInternalId)
        {
            // A null object throws. verb and meta are not checked and are used only when the
            // object's own identifier is not taken.
            if (fObj == null)
            {
                throw new Exception("Fachobjekt darf nicht NULL sein.");
            }
            fachObjekt = fObj;
            AnyType at = fObj.Gib(internId);
            // gmlId stays null when the InternId attribute is not set.
            if(!at.IstUnbelegt())
            {
                gmlId = at.Gib<string>();
            }
            oklabiOid = useInternalId;
            if (oklabiOid)
            {
                objektOid = (long)fObj.GibIdentifizierer();
                return;
            }
            // A negative NächsteKennung means that no block of IDs has been reserved yet.
            if (meta.NächsteKennung < 0)
            {
                objektOid = NextOid(verb, fObj.GibDatenbestand().GibAnzahl());
                meta.NächsteKennung = objektOid;
            }
            else
            {
                objektOid = meta.InkrementiereKennung;
            }
        }

        // ermittelt den nächsten Sequenzwert aus der Datenbank und setzt die Sequenz
        // um die Anzahl der Objekte hoch
        private long NextOid(DBVerbindung verb, int anzahl)
        {
            // die nächste ID auslesen
            string tab = verb.DBMetadaten.GibTabelle(DBVerbindung.OidSequenz);
            // The sequence name comes from the metadata's mapping for DBVerbindung.OidSequenz.
            // Passing null as the encoding sends the statement without a SET client_encoding
            // prefix.
            string stmt = string.Format("SELECT nextval('{0}');", tab);
            Npgsql.NpgsqlDataReader datenleser = verb.PGDatenLesen(stmt, null);
            int anz = 0;
            long nextOid = 0;
            if (datenleser != null && datenleser.HasRows)
            {
                while (datenleser.Read())
                {
                    if (anz == 0)
                    {
                        nextOid = datenleser.GetInt64(0);
                    }
                    anz++;
                }
            }
            if (datenleser != null)
            {
                datenleser.Close();
            }
            // Anything but exactly one row throws, including a failed query that returns a null
            // reader.
            if (anz != 1)
            {
                throw new Exception("Fehler bei Beschaffung einer neuen Objekt-ID.");
            }

            // die Sequenz weiterhochsetzen, um die verwendeten IDs zu reservieren
            stmt = string.Format("SELECT setval('{0}', {1}, true);", tab, nextOid + anzahl);
            // With is_called true, the next nextval returns the set value plus one. For example,
            // nextval 100 and 5 objects give setval 105, so the sequence no longer hands out 100
            // through 105.
            anz = verb.PGDatenÄndern(stmt);
            // PGDatenÄndern maps the -1 row count of this SELECT to 0, so only an error reaches
            // this branch.
            if (anz < 0)
            {
                throw new Exception("Fehler bei Reservierung von neuen Objekt-IDs.");
            }
            return nextOid;
        }
    }
}
