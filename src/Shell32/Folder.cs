/*
 * Declares a COM interop view of a shell folder object, bound by its interface GUID. It exposes
 * the title, ParseName, which looks up a contained item by name and returns a FolderItem, and
 * GetDetailsOf for a column's text. The ReservedSlot methods hold vtable positions so each
 * declared member binds to its correct COM slot.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable IDE1006 // 命名スタイル

namespace Shell32;

[DefaultMember("Title")]
[Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
[ComImport]
[TypeIdentifier]
public interface Folder
{
    [DispId(0)]
    string Title
    {
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    void ReservedSlot1();
    void ReservedSlot2();
    void ReservedSlot3();
    void ReservedSlot4();

    [DispId(1610743813)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    FolderItem ParseName([In][MarshalAs(UnmanagedType.BStr)] string bName);

    void ReservedSlot5();
    void ReservedSlot6();
    void ReservedSlot7();

    [DispId(1610743817)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetDetailsOf([In][MarshalAs(UnmanagedType.Struct)] object vItem, [In] int iColumn);
}
