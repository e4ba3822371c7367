// Stand-in for the maker's Work tools library (daldaTia.Work.Tools): the plug-in host that loads the configured plug-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using daldaTia.iwObjects;
using daldaTia.Utilities;

namespace daldaTia.Work.Tools
{
    public abstract class WPlugInHost
    {
        public static WPlugInHost ThisHost { get; internal set; } = new OutlookPlugInHost(null, false);

        protected List<IOutlookPlugIn> PlugIns { get; } = new List<IOutlookPlugIn>();

        public virtual void OnStartup(object application)
        {
            foreach (IOutlookPlugIn plugIn in PlugIns)
            {
                try
                {
                    plugIn.OnStartup(application);
                }
                catch (Exception ex)
                {
                    Log.Error("Plug-in " + plugIn.GetType().FullName + " failed on start-up", ex);
                }
            }
        }

        public virtual void OnAction(OutlookPlugInHost.SupportedActions action, WFormEventArgs e)
        {
            foreach (IOutlookPlugIn plugIn in PlugIns)
            {
                try
                {
                    plugIn.OnAction(action, e);
                }
                catch (Exception ex)
                {
                    Log.Error("Plug-in " + plugIn.GetType().FullName + " failed on action " + action, ex);
                }

                if (e != null && e.Cancel)
                {
                    break;
                }
            }
        }

        public virtual void OnShutdown()
        {
            foreach (IOutlookPlugIn plugIn in PlugIns)
            {
                try
                {
                    plugIn.OnShutdown();
                }
                catch (Exception ex)
                {
                    Log.Error("Plug-in " + plugIn.GetType().FullName + " failed on shut-down", ex);
                }
            }
        }
    }

    public class OutlookPlugInHost : WPlugInHost
    {
        public enum SupportedActions
        {
            Initialize,
            Ok,
            Close,
            GetFilingLocations
        }

        private const string PlugInsKey = "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\PlugIns";


        public OutlookPlugInHost(object application, bool loadPlugIns)
        {
            Application = application;
            if (loadPlugIns)
            {
                LoadPlugIns();
            }
            Buttons = PlugIns.Where(p => p.Buttons != null).SelectMany(p => p.Buttons).ToList();
        }

        public object Application { get; }

        public List<IOutlookUIButton> Buttons { get; set; }

        private void LoadPlugIns()
        {
            foreach (string typeName in ReadPlugInTypeNames())
            {
                try
                {
                    Type type = Type.GetType(typeName, true);
                    PlugIns.Add((IOutlookPlugIn)Activator.CreateInstance(type));
                    Log.Info("Loaded plug-in " + type.FullName);
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to load plug-in " + typeName, ex);
                }
            }
        }

        private static IEnumerable<string> ReadPlugInTypeNames()
        {
            string value = RegistryHandler.GetStringValue(PlugInsKey, "Outlook", string.Empty);
            return value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0);
        }
    }

    public static class WPlugInHostFactory
    {
        public static void CreateOutlookPlugInHost(object application, bool loadPlugIns)
        {
            WPlugInHost.ThisHost = new OutlookPlugInHost(application, loadPlugIns);
        }
    }
}
