/*
 * Pairs a theme number with its display title.
 */
namespace EvvaRo.Models;

public sealed class TblTheme
{
    public int iTheme { get; set; }
    public string tThemeTitle { get; set; } = string.Empty;
}
