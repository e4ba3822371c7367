/*
 * COM interface that lets managed code open files through Word's Documents collection.
 */
namespace Microsoft.Office.Interop.Word
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    /// <summary>
    /// TypeIdentifier with this GUID lets the runtime treat the interface as equivalent to Word's
    /// Documents type. DefaultMember names Item as the default member, and IEnumerable lets callers
    /// iterate the collection with foreach.
    /// </summary>
    [ComImport, DefaultMember("Item"), Guid("0002096C-0000-0000-C000-000000000046"), TypeIdentifier] public interface Documents : IEnumerable
    {
        /// <summary>
        /// Each ref object parameter is marshalled as a VARIANT (UnmanagedType.Struct). Parameters
        /// marked Optional may be left out by callers, so only FileName is required. The call
        /// returns the opened Document as a COM interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)][return: MarshalAs(UnmanagedType.Interface)]
        Document Open([In, MarshalAs(UnmanagedType.Struct)] ref object FileName, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object ConfirmConversions, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object ReadOnly, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object AddToRecentFiles, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object PasswordDocument, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object PasswordTemplate, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object Revert, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object WritePasswordDocument, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object WritePasswordTemplate, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object Format, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object Encoding, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object Visible, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object OpenAndRepair, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object DocumentDirection, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object NoEncodingDialog, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object XMLTransform);
    }
}
