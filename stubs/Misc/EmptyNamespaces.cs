// Stand-in for the maker's namespaces that src/ only imports (no type from them is used): one internal marker type each.

namespace ARDGUtilityCommon
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace AddinUtilsCore
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace Com.daldaTia
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace Com.daldaTia.iwAddinExtension
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace ExceptionManager
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace IMANCONTAINERSLib
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace IMANDATASERVERLib
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace IMANEFS.Common
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace IMANEFS2
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace IMANFILINGLib
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace MAPIObjects
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace ManageAddIn_Outlook
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace Master.Interop.AddInCommon
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace WCommandUtilities
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.APP
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.AddInCommon
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.CommandUtilities
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Commands
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Common.Common
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Common.LocalizableRes
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Common.ResourceRepository
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Common.Utilities
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Common.Utilities.Errors
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.IManExportMessages
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.IWAdminInterfaces
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.IWInterfaces.CloudImport
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.IWServices
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Utilities.Common
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Common
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Integration
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Integration.Objects
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Outlook.VstoAddIn.Properties
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Tools.Copy
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Tools.Create
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Tools.Email
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Tools.InboundSave
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Tools.Rename
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Work.Tools.Save
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.WorkTools.Common.LocalizableRes
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.Wrappers.Restclient
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.daldaTiaTimer
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.iwCommandUtilities
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.iwRestClient
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.iwRestObject
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.iwto
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace dgSupport
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace iManEMM
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace pelveVioEMMCommon.iwWQM
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace iWCommandMgr
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace iwWPFControls
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace pelveVioEMMRes
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace TaskPanelActionHandler
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.AddinCommon
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace daldaTia.iwWPF
{
    internal static class ImportedNamespaceMarker
    {
    }
}
