/*
 * Holds the playlist page's shared view models and a photo selection that other code can replace
 * by sending a message, and navigates the main window's frame by page name. The constructor
 * registers with the weak-reference messenger for a ValueChangedMessage carrying an
 * ObservableCollection<TblPhotos>. Navigate builds a fresh page on each call.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvaRo.Models;
using EvvaRo.Repositories;
using EvvaRo.Views;
using EvvaRo.ViewModels;
using System.Windows;

namespace EvvaRo.ViewModels
{
    public partial class PlaylistsPageViewModel : ObservableObject
    {
        public MainViewModel MainViewModel { get; set; }

        public EvvaRo.Views.TblPlaylistsView PlaylistsViewInstance { get; set; }

        public TblThemeViewModel TblThemeViewModel { get; }
        public TblPlaylistsViewModel TblPlaylistsViewModel { get; }
        public TblPhotosViewModel TblPhotosViewModel { get; }

        [ObservableProperty]
        private ObservableCollection<TblPhotos> selectedPhotos = new();

        /// <summary>
        /// Set only by the messenger handler below, separately from SelectedPhotos, which this
        /// class never touches.
        /// </summary>
        public ObservableCollection<TblPhotos> ExternalSelectedPhotos { get; set; } = new();

        public PlaylistsPageViewModel(
            TblThemeViewModel tblThemeViewModel,
            TblPlaylistsViewModel tblPlaylistsViewModel,
            TblPhotosViewModel tblPhotosViewModel)
        {
            TblThemeViewModel = tblThemeViewModel;
            TblPlaylistsViewModel = tblPlaylistsViewModel;
            TblPhotosViewModel = tblPhotosViewModel;

            // The messenger holds this recipient weakly, so the registration alone does not keep
            // the view model alive.
            WeakReferenceMessenger.Default.Register<PlaylistsPageViewModel, ValueChangedMessage<ObservableCollection<TblPhotos>>>(this, (r, m) =>
            {
                // The reference is swapped and announced, so bound views move to the new collection.
                ExternalSelectedPhotos = m.Value;
                OnPropertyChanged(nameof(ExternalSelectedPhotos));
            });
        }

        [RelayCommand]
        private void Navigate(string pageName)
        {
            // Each call creates a new page instance, so page state is not kept between visits; an
            // unknown name gives null.
            Page? page = pageName switch
            {
                "Playlists" => new PlaylistsPage(),
                "VideoPlayer" => new VideoPlayerPage(),
                "Settings" => new SettingsPage(),
                _ => null
            };

            // If the main window has no element named MainFrame, or it is not a Frame, the call
            // does nothing.
            if (Application.Current.MainWindow.FindName("MainFrame") is Frame mainFrame)
            {
                mainFrame.Navigate(page);
            }
        }
    }
}
