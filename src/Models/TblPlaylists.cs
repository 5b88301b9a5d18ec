/*
 * Data holder for one playlist entry: path, title, theme number, heart value, order and ARGB
 * color. It can be duplicated through Clone.
 */
using System;

namespace EvvaRo.Models;

public class TblPlaylists : ICloneable
{
    public object Clone()
    {
        // Shallow copy. Every current member is a string or an int, so the copy can be changed
        // without affecting the source.
        return MemberwiseClone();
    }
    public string tRegisterDateTime { get; set; } = string.Empty;
    public int iTheme { get; set; }
    public string tPlaylistPath { get; set; } = string.Empty;
    public int iPlaylistHeart { get; set; }
    public string tPlaylistTitle { get; set; } = string.Empty;
    public int iOrder { get; set; }
    public int iColorA { get; set; }
    public int iColorR { get; set; }
    public int iColorG { get; set; }
    public int iColorB { get; set; }

}
