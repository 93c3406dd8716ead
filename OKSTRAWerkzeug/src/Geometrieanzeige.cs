/*
 * Shows a geometry file inside an embedded browser. Given an existing file, the form clears older
 * output from the Anker directory and moves the file there. It then writes a small HTML wrapper
 * page beside it and stores that page's file URL in toShow, and Zeige opens the form and navigates
 * to that URL. RäumeAuf deletes the generated files again, both before each new file and when the
 * form closes, and resets toShow to about:blank.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Oklabi_NET;
using Oklabi_NET_Forms;
using System.IO;

namespace OKSTRAWerkzeug
{
	public partial class Geometrieanzeige : Form
	{
		private string filename = "";
		private string toShow   = "about:blank";
		private bool cleanup    = true;

		public Geometrieanzeige(string name)
		{
			InitializeComponent();
			bool leerzeigen = true;
			// Null, empty or missing names leave toShow at about:blank, so Zeige shows an empty
			// page.
			if (name != null && name.Length > 0 && File.Exists(name))
			{
				// Cleanup must run before the copy, because it deletes every .svg in Anker except
				// blank.svg and would otherwise remove the file just copied.
				RäumeAuf();
				FileInfo fi = new FileInfo(name);
				filename = Anker+fi.Name;
				// The copy overwrites a file of the same name, and the source is then deleted, so
				// the caller's file is in effect moved.
				File.Copy(name,filename,true);
				File.Delete(name);
				toShow = SchreibeDatei(fi);
				Text = "OKSTRA-Geometrieanzeige "+fi.Name;
				Umgebung.Melde(-1,"Öffne Browser für: "+toShow,eMeldTyp.INFO,eProtokollTyp.nichts);
				leerzeigen = false;
			}
			if (leerzeigen) toShow = "about:blank";
		}

		public void SetzeDatei(string name)
		{
			bool leerzeigen = true;
			Text = "OKSTRA-Geometrieanzeige";
			if (name != null && name.Length > 0 && File.Exists(name))
			{
				RäumeAuf();
				FileInfo fi = new FileInfo(name);
				filename = Anker+fi.Name;
				File.Copy(name,filename,true);
				File.Delete(name);
				toShow = SchreibeDatei(fi);
				leerzeigen = false;
				Text = "OKSTRA-Geometrieanzeige "+fi.Name;
				Umgebung.Melde(-1,"Öffne Browser für: "+toShow,eMeldTyp.INFO,eProtokollTyp.nichts);
			}
			if (leerzeigen) toShow = "about:blank";
		}

		private string SchreibeDatei(FileInfo fi)
		{
			string html_name = Anker+fi.Name.Replace(".svg","")+".html";
			string inh_name_novid = "file:///"+Anker.Replace("\\","/")+"pruefgeo.html?"+fi.Name;
			string inh_name = inh_name_novid.Replace(" ","%20");

			StreamWriter sw = new StreamWriter(html_name,false,Encoding.UTF8);

			sw.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/transitional.dtd\">");
			sw.WriteLine("<html>");
			sw.WriteLine("<head>");
			sw.WriteLine("   <title>Pr&uuml;fprogramm - Grafikausgabe</title>");
			sw.WriteLine("   <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/>");
			sw.WriteLine("   <meta http-equiv=\"Expires\" content=\"0\"/>");
			sw.WriteLine("   <meta http-equiv=\"imagetoolbar\" content=\"no\">");
			sw.WriteLine("   <script type=\"text/javascript\">");
			sw.WriteLine("   <!--");
			sw.WriteLine("   function navigate(p)");
			sw.WriteLine("   {");
			sw.WriteLine("      window.open(p, '_self');");
			sw.WriteLine("   }");
			sw.WriteLine("   // -->");
			sw.WriteLine("   </script>");
			sw.WriteLine("</head>");
			// On load the page replaces itself with pruefgeo.html, passing the file name as query
			// string; the link below leads to the same target by absolute URL.
			sw.WriteLine("<body scrolling=\"no\" style=\"background-color:#E0E0E0;\" onLoad=\"navigate('pruefgeo.html?"+fi.Name+"');\">");
			sw.WriteLine("   <div style=\"position:absolute; top:0px; left:0px; padding-top:6px; padding-left:7px; overflow:hidden;\">");
			sw.WriteLine("      <a href=\""+inh_name+"\">Hier klicken um Grafik zu &ouml;ffnen...</a>");
			sw.WriteLine("   </div>");
			sw.WriteLine("</body>");
			sw.WriteLine("</html>");
			sw.Flush();
			sw.Close();
			return ("file:///"+html_name.Replace("\\","/")).Replace(" ","%20");
		}

		public void Zeige()
		{
			Show();
			webBrowser1.Navigate(toShow);
			webBrowser1.Show();
		}

		private void RäumeAuf()
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(Anker);
				foreach (FileInfo fi in di.GetFiles("*.html"))
				{
					if (fi.Name.ToLower().StartsWith("pruefgeo"))
						continue;
					if (fi.Name.ToLower() == "blank.html")
						continue;
					fi.Delete();
				}
				foreach (FileInfo fi in di.GetFiles("*.svg"))
				{
					if (fi.Name.ToLower() == "blank.svg")
						continue;
					fi.Delete();
				}
				// Deletes the current copy and forgets it, so a later call has nothing left to
				// remove here.
				if (filename.Length > 0 && File.Exists(filename))
				{
					File.Delete(filename);
					filename = "";
				}
				// Turns the stored URL back into a path by undoing the conversion in
				// SchreibeDatei, then removes the wrapper page.
				string html_name = toShow;
				if (html_name.StartsWith("file:///"))
					html_name = toShow.Replace("file:///","").Replace("/","\\").Replace("%20"," ");
				if (html_name.Length > 0 && !html_name.Equals("about:blank") && File.Exists(html_name))
					File.Delete(html_name);
			}
			catch (Exception ex)
			{
				string msg = ex.Message;
				// Any failure while listing or deleting is reported as a missing directory, and
				// the remaining deletions are skipped.
				Umgebung.Melde(-1,"Verzeichnis \""+Anker+"\" wurde nicht gefunden.",eMeldTyp.Fehler,eProtokollTyp.nichts);
			}
			toShow = "about:blank";		
		}

		private void RäumeAuf(object sender, FormClosedEventArgs e)
		{
			if (cleanup) RäumeAuf();
		}

		public bool DateiHalten 
		{
			get { return !cleanup; }
			set { cleanup = !value; }
		}

		public string URL
		{
			get { return toShow; }
		}

		public string Anker
		{
			get
			{
				string msg = "???";
				try
				{
					// Uses the folder "svg" beside the configured check profile file when both
					// exist; any other outcome, including an exception, falls back to the svg
					// folder under the application start path.
					msg = Umgebung.GibEinstellung<string>(eEinstellung.PruefprofilDatei);
					if (msg != null && msg.Length > 0)
					{
						FileInfo fi = new FileInfo(msg);
						if (fi.Exists)
						{
							string svg = fi.DirectoryName+"\\svg\\";
							if (Directory.Exists(svg)) return svg;
						}
					}
				}
				catch (Exception ex)
				{
					string x = ex.Message;
					Umgebung.Melde(-1,"Verzeichnis zu \""+msg+"\" wurde nicht gefunden.",eMeldTyp.Fehler,eProtokollTyp.nichts);
				}
				return (Application.StartupPath+"\\svg\\");
			}
		}

		public string Datei
		{
			get 
			{
				try
				{
					FileInfo fi = new FileInfo(filename);
					return fi.Name;
				}
				catch 
				{
					return "";
				}
			}
		}
	}
}
