/*
 * Creates the plug-in host and publishes its button list, logging each name. It must run before
 * CustomRightClickActionHandler is first used, since that class indexes Buttons only once.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using daldaTia.iwObjects;
using daldaTia.Work.Tools;

namespace teldeRa
{
    public static class PluginLoader
    {
        public static List<IOutlookUIButton> Buttons { get; private set; }

        public static void LoadPlugIns()
        {
            WPlugInHostFactory.CreateOutlookPlugInHost(null, true);

            Buttons = (WPlugInHost.ThisHost as OutlookPlugInHost).Buttons;

            if (Buttons != null)
                foreach (IOutlookUIButton oButton in Buttons)
                    daldaTia.Utilities.Log.Info("Button - " + oButton.Name);
        }
    }
}
