// Stand-in for System.Runtime.InteropServices.ComAwareEventInfo, which Mono does not implement (its constructor throws).
// The add-in hooks Folders.FolderAdd through it; the Outlook stand-in's event sources are managed, so plain reflection suffices.
using System;
using System.Reflection;

namespace System.Runtime.InteropServices
{
    public class ComAwareEventInfo : EventInfo
    {
        private readonly EventInfo m_event;

        public ComAwareEventInfo(Type type, string eventName)
        {
            m_event = type.GetEvent(eventName);
        }

        public override void AddEventHandler(object target, Delegate handler)
        {
            // Always uses plain reflection here; the library class hooks a COM target through its
            // connection points and uses reflection only for managed targets.
            m_event.AddEventHandler(target, handler);
        }

        public override void RemoveEventHandler(object target, Delegate handler)
        {
            m_event.RemoveEventHandler(target, handler);
        }

        public override EventAttributes Attributes => m_event.Attributes;
        public override Type DeclaringType => m_event.DeclaringType;
        public override string Name => m_event.Name;
        public override Type ReflectedType => m_event.ReflectedType;
        public override MethodInfo GetAddMethod(bool nonPublic) => m_event.GetAddMethod(nonPublic);
        public override MethodInfo GetRaiseMethod(bool nonPublic) => m_event.GetRaiseMethod(nonPublic);
        public override MethodInfo GetRemoveMethod(bool nonPublic) => m_event.GetRemoveMethod(nonPublic);
        public override object[] GetCustomAttributes(bool inherit) => m_event.GetCustomAttributes(inherit);
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => m_event.GetCustomAttributes(attributeType, inherit);
        public override bool IsDefined(Type attributeType, bool inherit) => m_event.IsDefined(attributeType, inherit);
    }
}
