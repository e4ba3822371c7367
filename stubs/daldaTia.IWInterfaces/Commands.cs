// Stand-in for the maker's object-model contract library (daldaTia.IWInterfaces): command, context and thread contracts.
using System.Threading;

namespace daldaTia.IWInterfaces
{
    public interface IWContextItem
    {
        object Object { get; set; }
    }

    public interface IWContextItems
    {
        void Add(string name, object value);
        IWContextItem ItemByName(string name);
        object ObjectByName(string name);
    }

    public interface IWCommand
    {
        string MenuText { get; }
        string Screentip { get; }
        void Initialize(IWContextItems contextItems);
        void Execute();
    }

    public interface IWSaveAttAsVersionCmd
    {
        string FileFullName { get; set; }
    }

    public interface IWActionResponse
    {
    }

    public interface IWThread
    {
        ThreadPriority Priority { get; set; }
        bool IsAlive { get; }
        ThreadState ThreadState { get; }
        object ObjectToCache { get; set; }
        void Start();
        void Start(object parameter);
        void Join();
    }

    public static class IWorkThread
    {
        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }

    public static class WCustomAttributTypeExtensions
    {
        public static bool IsChildSearchField(this WCustomAttributType field)
        {
            return field == WCustomAttributType.WCUST2 || field == WCustomAttributType.WCUST30;
        }

        public static WCaptionID ToEnumCaptionID(this WCustomAttributType field)
        {
            return (WCaptionID)(int)field;
        }

        public static WWorkspaceSearchAttributeID ToWWorkspaceSearchAttributeID(this WCustomAttributType field)
        {
            return WWorkspaceSearchAttributeID.wsaCustom1 + ((int)field - (int)WCustomAttributType.WCUST1);
        }
    }
}
