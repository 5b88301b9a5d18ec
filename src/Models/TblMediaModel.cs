namespace EvvaRo.Models;

/// <summary>
/// The last playing state: the theme, the file, its title, the seek time and the date it was saved.
/// </summary>
public class TblMediaModel
{
    public int iThemeNow { get; set; }
    public string tPathNow { get; set; } = string.Empty;
    public string tTitle { get; set; } = string.Empty;
    public string tSeekTime { get; set; } = string.Empty;
    public string tCurrentDate { get; set; } = string.Empty;
}
