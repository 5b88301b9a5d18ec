/*
 * Declares the COM interop view of a shell folder item, matched by GUID, with a readable and
 * writable Name. The two reserved slots keep Name at its vtable position.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Shell32;

[DefaultMember("Name")]
[Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
[ComImport]
[TypeIdentifier]
public interface FolderItem
{
    void ReservedSlot1();
    void ReservedSlot2();

    [DispId(0)]
    string Name
    {
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        [param: MarshalAs(UnmanagedType.BStr)]
        set;
    }
}
