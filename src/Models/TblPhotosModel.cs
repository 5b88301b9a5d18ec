/*
 * Wraps an observable photo collection, which raises change notifications when items are added or
 * removed.
 */
using System.Collections.ObjectModel;

namespace EvvaRo.Models;

public class TblPhotosModel
{
    // データソース
    public ObservableCollection<TblPhotos> Photos { get; set; } = new();
}
