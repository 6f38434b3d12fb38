/*
 * Declares the abstract MyApp, which adds nothing to BasicMyApp beyond a protected constructor
 * that calls the base one.
 */
using System.Windows.Forms;
using Braranex.SDK;

using Braranex.Aves.RemoteTasks.LegacyTools;
using Braranex.Aves.RemoteTasks.LegacyTools.Utils;
using Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc.Properties;

namespace Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc
{
    abstract class MyApp : BasicMyApp
    {
        protected MyApp() : base() { }
    }
}
