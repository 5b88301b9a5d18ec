// Stand-in for the Windows API Code Pack's taskbar (Microsoft.WindowsAPICodePack.Taskbar),
// which no registry here serves. It keeps the thumbnail buttons; there is no taskbar to show them.
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Taskbar;

public class TaskbarManager
{
    public static TaskbarManager Instance { get; } = new();

    public ThumbnailToolBarManager ThumbnailToolBars { get; } = new();
}

public class ThumbnailToolBarManager
{
    private readonly Dictionary<IntPtr, ThumbnailToolBarButton[]> buttons = new();

    public void AddButtons(IntPtr windowHandle, params ThumbnailToolBarButton[] toolbarButtons)
    {
        buttons[windowHandle] = toolbarButtons;
    }
}

public class ThumbnailToolBarButton
{
    public ThumbnailToolBarButton(Icon icon, string tooltip)
    {
    }

    public event EventHandler? Click;
}
