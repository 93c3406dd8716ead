/*
 * Opens the main window through Hilfen.Werkzeug and checks its title and two submenus built from
 * the library's data. The Migrieren submenu must offer the listed versions. The Fachbedeutungen
 * submenu must name Bayern and Niedersachsen but not Berlin. Only entry texts are compared, so
 * neither the order nor the number of entries is checked.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>The main window starts and fills its menus from the library's data.</summary>
    public class StartTests
    {
        [Fact]
        public void HauptfensterFuelltMenuesAusVersionenUndFachbedeutungen()
        {
            using (OKSTRAWerkzeug w = Hilfen.Werkzeug())
            {
                Assert.Equal("OKSTRA-Werkzeug", w.Text);
                string[] versionen = Hilfen.Menue(w, "Bearbeiten", "Migrieren...").DropDownItems.OfType<ToolStripItem>().Select(i => i.Text).ToArray();
                Assert.Contains("OKSTRA-2.017", versionen);
                Assert.Contains("OKSTRA-1.015", versionen);
                Assert.Contains("IDMVU-1.000", versionen);
                string[] laender = Hilfen.Menue(w, "Einstellungen", "Fachbedeutungen").DropDownItems.OfType<ToolStripItem>().Select(i => i.Text).ToArray();
                Assert.Contains("Bayern", laender);
                Assert.Contains("Niedersachsen", laender);
                Assert.DoesNotContain("Berlin", laender);
            }
        }
    }
}
