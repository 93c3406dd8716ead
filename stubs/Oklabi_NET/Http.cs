// Stand-in for the outside class library Oklabi_NET: HTTP input (fetches a document, e.g. from a
// WFS, into a local file).
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Oklabi_NET
{
    /// <summary>
    /// Fetches a document over HTTP into a file of the temp folder. The address is the URL followed
    /// by the request (GET parameters); POST sends the payload as body. User and password go as HTTP
    /// basic authentication. The request runs once, at the first GibFehlermeldung or GibPfadname.
    /// </summary>
    public partial class HttpEingabe : OklabiObjekt
    {
        private string url, request, payload, user, passwort, pfad = "", fehler;
        private bool post;

        public static HttpEingabe Erzeuge() { return new HttpEingabe(); }
        public void SetzeURL(string url) { this.url = url; }
        public void SetzeRequest(string request) { this.request = request; }
        public void SetzePayload(string payload) { this.payload = payload; }
        public void SetzePostRequest(bool post) { this.post = post; }
        public void SetzeUser(string user) { this.user = user; }
        public void SetzePassword(string passwort) { this.passwort = passwort; }

        /// <summary>Empty when the request succeeded, else why it failed.</summary>
        public string GibFehlermeldung() { Hole(); return fehler; }

        /// <summary>The file holding the answer; empty when the request failed.</summary>
        public string GibPfadname() { Hole(); return pfad; }

        public override void Vernichte()
        {
            if (pfad.Length > 0) File.Delete(pfad);
            pfad = "";
        }

        private void Hole()
        {
            if (fehler != null) return;
            fehler = "";
            try
            {
                HttpWebRequest anfrage = (HttpWebRequest)WebRequest.Create(url + request);
                if (!string.IsNullOrEmpty(user))
                    anfrage.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + passwort));
                if (post)
                {
                    byte[] inhalt = Encoding.UTF8.GetBytes(payload ?? "");
                    anfrage.Method = "POST";
                    anfrage.ContentType = (payload ?? "").TrimStart().StartsWith("<") ? "text/xml; charset=utf-8" : "application/x-www-form-urlencoded";
                    using (Stream s = anfrage.GetRequestStream())
                        s.Write(inhalt, 0, inhalt.Length);
                }
                string datei = Path.Combine(Path.GetTempPath(), "http-" + Guid.NewGuid().ToString("N") + ".xml");
                using (WebResponse antwort = anfrage.GetResponse())
                using (Stream s = antwort.GetResponseStream())
                using (FileStream f = File.Create(datei))
                    s.CopyTo(f);
                pfad = datei;
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                HttpWebResponse antwort = (HttpWebResponse)e.Response;
                fehler = "Der Dienst " + url + " antwortet mit HTTP-Status " + (int)antwort.StatusCode + " (" + antwort.StatusDescription + ").";
                antwort.Close();
            }
            catch (Exception e)
            {
                fehler = "Der Dienst " + url + " ist nicht erreichbar: " + e.Message;
            }
        }
    }
}
