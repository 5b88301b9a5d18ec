/*
 * Plain data holder pairing a file path with an integer heart value.
 */
namespace EvvaRo.Models;

public class TblHearts
{
    public int iHeart { get; set; }
    public string tPath { get; set; } = string.Empty;
}
