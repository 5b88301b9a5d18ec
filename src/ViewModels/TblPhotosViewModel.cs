/*
 * Keeps the photo list that the view shows and fills it from playlists, themes and play history.
 * Every load goes through ShowPhotosAsync, which clears the list, fetches a thumbnail for each
 * item and adds it, using loadCount as a generation number so that only the latest load keeps
 * adding. The star filter and next/previous selection both work on the collection's default view.
 * currentPlaylist decides whether dropped files have somewhere to go.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using EvvaRo.Models;
using EvvaRo.Repositories;
using EvvaRo.Views;

namespace EvvaRo.ViewModels
{
    public partial class TblPhotosViewModel : ObservableObject
    {
        /// <summary>
        /// Photos exposes this model's collection, which is only cleared and refilled here and
        /// never replaced, so bindings keep one collection object.
        /// </summary>
        private readonly TblPhotosModel _model;

        // 現在表示しているプレイリスト（プレイリスト以外の一覧では null）
        private TblPlaylists? currentPlaylist;

        // 読み込みの世代：新しい一覧の読み込みが始まると、古い読み込みは止まる
        private int loadCount;

        [ObservableProperty]
        private TblPhotos? selectedPhoto;

        [ObservableProperty]
        private ObservableCollection<TblPhotos> selectedPhotos = new();

        /// <summary>
        /// 星の絞り込み：先頭はすべて表示
        /// </summary>
        public ObservableCollection<string> FavoriteLevelOptions { get; } = new() { "すべて", "★", "★★", "★★★", "★★★★", "★★★★★" };

        [ObservableProperty]
        private string? selectedFavoriteLevelOption;

        /// <summary>
        /// 一覧の項目：VideoPageViewModel も同じモデルを前後の再生に使う
        /// </summary>
        public ObservableCollection<TblPhotos> Photos => _model.Photos;

        public TblPhotosViewModel(TblPhotosModel model, TblMyHistoryModel myHistoryModel)
        {
            _model = model;
            SelectedFavoriteLevelOption = FavoriteLevelOptions[0];

            // プレイリストの選択で一覧を読み込む
            WeakReferenceMessenger.Default.Register<TblPlaylistsViewModel.LoadPlaylistPhotosMessage>(this, (r, m) => LoadPlaylistPhotos(m.Value));

            // 現在のプレイリスト：null（切り取り・削除の後）は一覧を空にする
            WeakReferenceMessenger.Default.Register<ValueChangedMessage<TblPlaylists>>(this, (r, m) =>
            {
                currentPlaylist = m.Value;
                // Clearing through ShowPhotosAsync rather than Photos.Clear also bumps loadCount,
                // so a load still in progress stops adding items.
                if (m.Value is null)
                {
                    _ = ShowPhotosAsync(new List<TblPhotos>());
                }
            });

            // プレイリスト同期の結果を表示する
            WeakReferenceMessenger.Default.Register<ValueChangedMessage<List<TblPhotos>>>(this, (r, m) => _ = ShowPhotosAsync(m.Value));
        }

        public void LoadPlaylistPhotos(TblPlaylists playlist)
        {
            currentPlaylist = playlist;
            _ = ShowPhotosAsync(UseDB.PhotosReadFromDB(playlist.tRegisterDateTime));
        }

        public void ShowThemeAllPhotos(TblTheme? theme)
        {
            if (theme is null)
            {
                return;
            }
            currentPlaylist = null;
            _ = ShowPhotosAsync(UseDB.LoadThemeAllPhotos(theme));
        }

        public void ShowHistory()
        {
            currentPlaylist = null;
            _ = ShowPhotosAsync(UseDB.LoadHistory().Select(ToPhoto));
        }

        public void ShowHistoryTOP100()
        {
            currentPlaylist = null;
            _ = ShowPhotosAsync(UseDB.LoadHistoryTOP100().Select(ToPhoto));
        }

        /// <summary>
        /// The star level is read from the database by path, one lookup for each history row.
        /// </summary>
        private static TblPhotos ToPhoto(TblMyHistoryModel history)
        {
            return new TblPhotos
            {
                tPath = history.tPath,
                tTitle = history.tTitle,
                PlayCount = history.PlayCount,
                LastPlayedAt = history.PlayedAt,
                FavoriteLevel = UseDB.GetDBFavoriteLevel(history.tPath)
            };
        }

        /// <summary>
        /// 一覧を入れ替え、各項目にサムネイルを付けて順に表示する
        /// </summary>
        private async Task ShowPhotosAsync(IEnumerable<TblPhotos> photos)
        {
            // Example: load 1 awaits a thumbnail. Load 2 starts, sets loadCount to 2 and clears
            // the list. When load 1 resumes, 1 != 2, so it returns without adding its item.
            int load = ++loadCount;
            Photos.Clear();
            // ToList takes the items once up front, so a lazy query such as the history Select
            // runs fully before the first await.
            foreach (var photo in photos.ToList())
            {
                photo.imgPhoto = await MainViewModel.静止画を返すAsync(photo.tPath);
                if (load != loadCount)
                {
                    return;
                }
                Photos.Add(photo);
            }
        }

        partial void OnSelectedFavoriteLevelOptionChanged(string? value)
        {
            // A null or first option removes the filter. Otherwise an item is shown only when its
            // FavoriteStars text equals the chosen option exactly.
            CollectionViewSource.GetDefaultView(Photos).Filter = value == FavoriteLevelOptions[0] || value is null
                ? null
                : item => ((TblPhotos)item).FavoriteStars == value;
        }

        [RelayCommand]
        private void SelectNextPhoto() => MoveSelectedPhoto(1);

        [RelayCommand]
        private void SelectPreviousPhoto() => MoveSelectedPhoto(-1);

        private void MoveSelectedPhoto(int step)
        {
            // Items come from the default view, so filtered-out items are skipped and the view's
            // order is used.
            var items = CollectionViewSource.GetDefaultView(Photos).Cast<TblPhotos>().ToList();
            if (items.Count == 0)
            {
                return;
            }
            // Example with three shown items: no selection gives -1, so next picks item 0 and
            // previous clamps -2 to item 0. From the last item, next stays put. A selection hidden
            // by the filter also gives -1.
            int index = SelectedPhoto is null ? -1 : items.IndexOf(SelectedPhoto);
            SelectedPhoto = items[Math.Clamp(index + step, 0, items.Count - 1)];
        }

        /// <summary>
        /// 項目を再生：動画のページは読み込まれた時に再生する
        /// </summary>
        [RelayCommand]
        private void ItemDoubleClicked(TblPhotos photo)
        {
            // Navigation happens only when the main window is a MainWindow. The item is queued on
            // the page either way.
            var app = (App)Application.Current;
            app.VideoPlayerPageInstance.PlayWhenReady(photo);
            if (app.MainWindow is MainWindow mw)
            {
                mw.MainFrame.Navigate(app.VideoPlayerPageInstance);
            }
        }

        /// <summary>
        /// ドロップされたファイルを現在のプレイリストの末尾に追加する
        /// </summary>
        public async Task AddPhotosFromDroppedPaths(string[] paths)
        {
            // Dropping onto a theme or history list does nothing, since those views set
            // currentPlaylist to null.
            var playlist = currentPlaylist;
            if (playlist is null)
            {
                return;
            }
            // Order numbers continue from the highest one. With a maximum of 4 and three supported
            // files, the files get 5, 6 and 7. Unsupported paths are skipped and use no number.
            int maxOrder = UseDB.GetMaxOrderInPlaylist(playlist.tRegisterDateTime);
            foreach (var path in paths.Where(ファイル判別.IsSupportedMedia))
            {
                var photo = new TblPhotos
                {
                    tPath = path,
                    tTitle = Path.GetFileName(path),
                    tRegisterDateTime = playlist.tRegisterDateTime
                };
                UseDB.InsertPhotoToPlaylist(playlist.tRegisterDateTime, playlist.iTheme, ++maxOrder, photo);
            }
            await ShowPhotosAsync(UseDB.PhotosReadFromDB(playlist.tRegisterDateTime));
        }
    }
}
