/*
 * Wraps an observable playlist collection, which raises change notifications when items are added
 * or removed.
 */
using System.Collections.ObjectModel;

namespace EvvaRo.Models;

public class TblPlaylistsModel
{
    // データソース
    public ObservableCollection<TblPlaylists> Playlists { get; set; } = new();
}
