/*
 * Core.Initialize loads the native VLC libraries before LibVLC is created. Then it builds one
 * MediaPlayer bound to that LibVLC instance.
 */
using LibVLCSharp.Shared;

namespace EvvaRo.Models;

public class VideoPageModel
{
    public LibVLC LibVLC { get; }
    public MediaPlayer MediaPlayer { get; }

    public VideoPageModel()
    {
        Core.Initialize();
        LibVLC = new LibVLC();
        MediaPlayer = new MediaPlayer(LibVLC);
    }
}
