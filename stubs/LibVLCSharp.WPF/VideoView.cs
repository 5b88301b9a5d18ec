// Stand-in for LibVLCSharp.WPF's VideoView (a renderer, which no registry here serves).
// It holds the MediaPlayer and the page's content; it draws no video.
using System.Windows.Controls;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WPF;

public class VideoView : ContentControl
{
    public MediaPlayer? MediaPlayer { get; set; }
}
