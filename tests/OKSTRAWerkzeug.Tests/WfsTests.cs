/*
 * Tests loading OKSTRA data from a WFS through the WFS dialog, against a local HttpListener that
 * records every request. Wfs registers handlers for the WFS dialog and the object type list, then
 * clicks the menu entry. The first handler fills the fields and queues button clicks. The second
 * collects the checked object types and clicks Weiter. The tests check three things: the recorded
 * request line, body and Authorization header; the loaded data shown in the main window; and the
 * error texts from message boxes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>Load a data set from a WFS; a local server on 127.0.0.1 stands in for the service.</summary>
    public class WfsTests
    {
        /// <summary>
        /// Answers GetCapabilities (in the query or the body) with wfs-capabilities.xml, other requests
        /// with okstra-2.017.xml; under /fehlt with 404, under /kaputt GetFeature with 500. Records the requests.
        /// </summary>
        private sealed class Dienst : IDisposable
        {
            internal sealed class Anfrage { internal string Methode, Url, Inhalt, Anmeldung; }

            private readonly HttpListener listener = new HttpListener();
            internal readonly List<Anfrage> Anfragen = new List<Anfrage>();
            /// <summary>
            /// FreierPort binds port 0 so the system picks a free loopback port, then releases it;
            /// this field is set before the constructor adds the prefix.
            /// </summary>
            internal readonly string Adresse = "http://127.0.0.1:" + FreierPort();

            internal Dienst()
            {
                // HttpListener prefixes must end with a slash.
                listener.Prefixes.Add(Adresse + "/");
                listener.Start();
                // Requests are answered one at a time on a background thread, which cannot keep
                // the test process alive.
                new Thread(() =>
                {
                    while (true)
                    {
                        HttpListenerContext c;
                        // Once Dispose closes the listener, GetContext throws and the loop ends.
                        try { c = listener.GetContext(); } catch (Exception) { return; }
                        Antworte(c);
                    }
                }) { IsBackground = true }.Start();
            }

            private void Antworte(HttpListenerContext c)
            {
                Anfrage a = new Anfrage { Methode = c.Request.HttpMethod, Url = c.Request.RawUrl, Anmeldung = c.Request.Headers["Authorization"] };
                // The body is read so POST parameters are recorded; a GET leaves Inhalt empty.
                using (StreamReader r = new StreamReader(c.Request.InputStream)) a.Inhalt = r.ReadToEnd();
                // The list is filled on the listener thread, hence the lock.
                lock (Anfragen) Anfragen.Add(a);
                // The query and the body are searched together. A POST to /wfs with body
                // SERVICE=WFS&VERSION=1.1.0&REQUEST=GetCapabilities counts as a capabilities
                // request.
                bool capabilities = (a.Url + a.Inhalt).Contains("REQUEST=GetCapabilities");
                // Under /kaputt a capabilities request still gets 200, so only the later data
                // request fails. Under /fehlt every request gets 404.
                c.Response.StatusCode = a.Url.StartsWith("/fehlt") ? 404 : a.Url.StartsWith("/kaputt") && !capabilities ? 500 : 200;
                if (c.Response.StatusCode == 200)
                {
                    byte[] inhalt = File.ReadAllBytes(Hilfen.Testdatei(capabilities ? "wfs-capabilities.xml" : "okstra-2.017.xml"));
                    c.Response.OutputStream.Write(inhalt, 0, inhalt.Length);
                }
                c.Response.Close();
            }

            internal static int FreierPort()
            {
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                return port;
            }

            public void Dispose() { listener.Close(); }
        }

        /// <summary>
        /// Searches nested controls too; Single throws if the name is missing or occurs twice.
        /// </summary>
        private static T Feld<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true).Single(); }

        /// <summary>
        /// Datei > Daten laden > WFS...: the dialog gets its fields set, then the buttons are clicked in
        /// order; the list of object types is answered with Weiter. Returns the message-box texts.
        /// </summary>
        private static List<string> Wfs(OKSTRAWerkzeug w, Action<WFSAnbindung> eingabe, List<string> typen, params string[] knoepfe)
        {
            using (Dialoge d = new Dialoge()
                .Formular<WFSAnbindung>(f =>
                {
                    eingabe(f);
                    // BeginInvoke defers the clicks until the dialog's message loop runs, so they
                    // happen after the fields are set and the form is shown.
                    f.BeginInvoke((Action)(() => { foreach (string k in knoepfe) Feld<Button>(f, k).PerformClick(); }));
                })
                .Formular<Objektartliste>(f =>
                {
                    // Only checked entries are kept; the tests expect all seven types of Typen to
                    // be checked.
                    typen.AddRange(Feld<ListView>(f, "listViewObjektarten").Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Text));
                    Feld<Button>(f, "buttonWeiter").PerformClick();
                }))
            {
                Hilfen.Menue(w, "Datei", "Daten laden", "WFS...").PerformClick();
                return d.Meldungen;
            }
        }

        /// <summary>
        /// Compared as one joined string, so order matters.
        /// </summary>
        private const string Typen = "Abschnitt,allgemeines_Punktobjekt,Betriebskilometer,Nullpunkt,Nullpunktort,Strasse,Strassenpunkt";

        [Fact]
        public void WfsDatenLadenZeigtVersionUndAnzahl()
        {
            List<string> typen = new List<string>();
            using (Dienst dienst = new Dienst())
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                List<string> meldungen = Wfs(w, f => Feld<TextBox>(f, "textBoxURL").Text = dienst.Adresse + "/wfs", typen, "buttonLesen");
                // The message-box texts are attached so a failed load shows the reason.
                Assert.True(w.Bestand != null, "nichts geladen: " + string.Join(" | ", meldungen));
                Assert.Equal("Version: OKSTRA-2.017, 8 Objekte", DateiTests.Feld(w, "textBoxBestand"));
                Assert.Equal(Typen, string.Join(",", typen));
                // The last recorded request is the data request. USER and PASSWORD appear empty
                // even without credentials, and the URL ends with a trailing &.
                Assert.Equal("/wfs?USER=&PASSWORD=&SERVICE=WFS&VERSION=1.1.0&REQUEST=GetFeature&TYPENAME=" + Typen + "&", dienst.Anfragen.Last().Url);
            }
        }

        /// <summary>
        /// The expected text joins method, URL, body and Authorization header with spaces, so empty
        /// parts leave spaces. In the first case both the body and the header are empty, which
        /// gives two trailing spaces.
        /// </summary>
        [Theory]
        [InlineData("GET", true, "GET /wfs?USER=anna&PASSWORD=geheim&SERVICE=WFS&VERSION=1.1.0&REQUEST=GetCapabilities  ")]
        [InlineData("GET", false, "GET /wfs?SERVICE=WFS&VERSION=1.1.0&REQUEST=GetCapabilities  Basic YW5uYTpnZWhlaW0=")]
        [InlineData("POST", false, "POST /wfs SERVICE=WFS&VERSION=1.1.0&REQUEST=GetCapabilities ")]
        public void EigenschaftenFragenDenDienstNachProtokollUndAnmeldung(string protokoll, bool benutzerAlsParameter, string anfrage)
        {
            List<string> typen = new List<string>();
            using (Dienst dienst = new Dienst())
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                Wfs(w, f =>
                {
                    Feld<TextBox>(f, "textBoxURL").Text = dienst.Adresse + "/wfs";
                    Feld<TextBox>(f, "textBoxUser").Text = "anna";
                    Feld<TextBox>(f, "textBoxPassword").Text = "geheim";
                    Feld<CheckBox>(f, "checkBoxAuthent").Checked = benutzerAlsParameter;
                    if (protokoll == "POST")
                    {
                        Feld<RadioButton>(f, "radioButtonPOST").Checked = true;
                        Feld<TextBox>(f, "textBoxParameter").Text = "SERVICE=WFS&VERSION=1.1.0&REQUEST=GetCapabilities";
                    }
                }, typen, "buttonCapabilities", "buttonClose");
                // Capabilities followed by Close sends exactly one request and loads nothing.
                Dienst.Anfrage a = dienst.Anfragen.Single();
                Assert.Equal(anfrage, a.Methode + " " + a.Url + " " + a.Inhalt + " " + a.Anmeldung);
                Assert.Equal(Typen, string.Join(",", typen));
                Assert.Null(w.Bestand);
            }
        }

        [Theory]
        [InlineData("{frei}/wfs", "ist nicht erreichbar")]
        [InlineData("{dienst}/fehlt", "antwortet mit HTTP-Status 404")]
        [InlineData("{dienst}/kaputt", "antwortet mit HTTP-Status 500")]
        public void FehlerWerdenImDialogGemeldet(string adresse, string meldung)
        {
            using (Dienst dienst = new Dienst())
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                // The {frei} case uses a fresh port where nothing listens, so the connection fails
                // instead of getting an HTTP status.
                string url = adresse.Replace("{dienst}", dienst.Adresse).Replace("{frei}", "http://127.0.0.1:" + Dienst.FreierPort());
                List<string> meldungen = Wfs(w, f => Feld<TextBox>(f, "textBoxURL").Text = url, new List<string>(), "buttonLesen", "buttonClose");
                // Every case uses Lesen over GET, so the message must start with the GET prefix
                // and contain the case's detail text.
                Assert.Contains(meldungen, m => m.StartsWith("Beim Zugriff auf den Dienst per HTTP GET ist folgende Meldung aufgetreten:\n") && m.Contains(meldung));
                Assert.Null(w.Bestand);
            }
        }
    }
}
