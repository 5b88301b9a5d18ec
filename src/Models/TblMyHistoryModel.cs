/*
 * Plain record of a played item: path, title, play time, play count, and an optional favorite
 * level.
 */
using System;

namespace EvvaRo.Models;

public class TblMyHistoryModel
{
    public int Id { get; set; }
    public string tPath { get; set; } = string.Empty;
    public string tTitle { get; set; } = string.Empty;
    public DateTime PlayedAt { get; set; }
    public int PlayCount { get; set; }
    /// <summary>
    /// Null means no level has been set.
    /// </summary>
    public int? FavoriteLevel { get; set; }
}
