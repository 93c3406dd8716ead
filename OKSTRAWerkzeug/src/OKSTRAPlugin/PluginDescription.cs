/*
 * Pairs a reflected member with the plugin instance it came from, and hands both back unchanged
 * along with the member's name.
 */
using System.Reflection;

namespace OKSTRAPlugin
{
  public class PluginDescription
  {
    private MemberInfo pd_mi;

    private IPlugin pd_plugin;

    public PluginDescription (MemberInfo mi, IPlugin p)
    {
      this.pd_mi = mi;
      this.pd_plugin = p;
    }

    public string Name => this.pd_mi.Name;

    public MemberInfo Member => this.pd_mi;

    public IPlugin Objekt => this.pd_plugin;
  }
}
