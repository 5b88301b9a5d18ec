/*
 * Sending an ObservableCollection<TblPhotos> in a ValueChangedMessage through the default
 * messenger must make PlaylistsPageViewModel take that same collection as ExternalSelectedPhotos
 * and raise PropertyChanged for it.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using EvvaRo.Models;
using EvvaRo.ViewModels;
using Xunit;

namespace EvvaRo.Tests;

public class PlaylistsPageTests
{
    [Fact]
    public void ASentPhotoSelectionIsAnnouncedToBoundViews()
    {
        // Null dependencies are enough, since only the message handling is exercised.
        var page = new PlaylistsPageViewModel(null!, null!, null!);
        var changed = new List<string?>();
        page.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        var selection = new ObservableCollection<TblPhotos>();

        WeakReferenceMessenger.Default.Send(new ValueChangedMessage<ObservableCollection<TblPhotos>>(selection));

        Assert.Same(selection, page.ExternalSelectedPhotos);
        Assert.Contains(nameof(page.ExternalSelectedPhotos), changed);
    }
}
