/*
 * Backs the current theme's playlist list and its commands for rename, cut, copy, paste, delete
 * and creating playlists empty or from a folder. The constructor shows the first theme's playlists
 * and then reloads Playlists on every ValueChangedMessage<TblTheme>. Each edit writes through
 * UseDB first and then updates the in-memory collection. Cut followed by paste moves a playlist:
 * cut deletes only the playlist row, and paste reads the photos still stored under the old key and
 * stores the playlist and photos again under a fresh timestamp. Selecting a playlist broadcasts it
 * so other views can load its photos.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvvaRo.Models;
using EvvaRo.Repositories;
using EvvaRo.Views;
using static EvvaRo.ViewModels.TblPhotosViewModel;
    
namespace EvvaRo.ViewModels
{
    public partial class TblPlaylistsViewModel : ObservableObject
    {
        /// <summary>
        /// Set from outside; while it is null, selection changes skip resetting its favorite-level
        /// filter.
        /// </summary>
        public TblPhotosViewModel TblPhotosViewModel { get; set; }
        /// <summary>
        /// Holds the clipboard entry for copy and cut; null until the first copy or cut, so a paste
        /// before that does nothing.
        /// </summary>
        [ObservableProperty] private TblPlaylists copiedPlaylists;
        [ObservableProperty] public ObservableCollection<TblPhotos> selectedPhotos = new ObservableCollection<TblPhotos>();  // 多重選択対応
        [ObservableProperty] private TblPlaylists selectedPlaylists; // 単一選択対応

        public TblPlaylistsView PlaylistsViewInstance { get; set; }
        public ObservableCollection<TblTheme> Themes { get; set; } = new ObservableCollection<TblTheme>();
        /// <summary>
        /// The constructor replaces this with its argument, so this initializer's instance is not
        /// the one Playlists reads.
        /// </summary>
        [ObservableProperty] private TblPlaylistsModel model = new TblPlaylistsModel();

        /// <summary>
        /// Null when no theme exists; new and pasted playlists then get iTheme 0 through the ??
        /// fallback.
        /// </summary>
        TblTheme currentTheme;

        public TblPlaylistsViewModel(TblPlaylistsModel model)
        {
            Model = model;

            Themes = UseDB.ThemesReadFromDB(); // テーマ一覧を取得

            // 起動時の初期テーマを先頭のテーマに設定
            if (Themes.Count > 0)
            {
                currentTheme = Themes[0];
                Playlists = UseDB.PlaylistsReadFromDB(currentTheme.iTheme);
                // Sent before this instance registers below, so it reaches other recipients only,
                // and the constructor loads Playlists itself on the line above.
                WeakReferenceMessenger.Default.Send(new ValueChangedMessage<TblTheme>(currentTheme));
            }

            // テーマ変更の受信
            WeakReferenceMessenger.Default.Register<ValueChangedMessage<TblTheme>>(this, (r, m) =>
            {
                // Every theme change, including the one sent by InitializeFirstTheme, replaces the
                // whole Playlists collection from the database.
                currentTheme = m.Value;
                Playlists = UseDB.PlaylistsReadFromDB(currentTheme.iTheme);
            });
        }

        #region テーマの初期化
        public void InitializeFirstTheme()
        {
            if (Themes != null && Themes.Count > 0)
            {
                currentTheme = Themes[0];
                Playlists = UseDB.PlaylistsReadFromDB(currentTheme.iTheme);
                // Unlike the constructor's send, this one also reaches this instance's own
                // handler, so the playlists are loaded from the database a second time.
                WeakReferenceMessenger.Default.Send(new ValueChangedMessage<TblTheme>(currentTheme));
            }
        }
        #endregion テーマの初期化

        #region プレイリストの設定
        /// <summary>
        /// Passes straight through to Model.Playlists; replacing the collection raises a change,
        /// while Clear and Add on the existing collection rely on its own notifications.
        /// </summary>
        public ObservableCollection<TblPlaylists> Playlists
        {
            get => Model.Playlists;
            set
            {
                Model.Playlists = value;
                OnPropertyChanged(nameof(Playlists));
            }
        }
        #endregion プレイリストの設定

        #region 名前変更
        /// <summary>
        /// The toolkit generates RightRenameSelectedPlaylistsCommand from this method for the view
        /// to bind to.
        /// </summary>
        [RelayCommand]
        void RightRenameSelectedPlaylists()
        {
            StartRenameSelectedPlaylist();
        }

        private void StartRenameSelectedPlaylist()
        {
            if (SelectedPlaylists == null)
            {
                return;
            }

            // 名前入力ダイアログを表示
            var dialog = new RenameDialog("新しい名前を入れてください");

            // ユーザーが「OK」を押した場合のみ
            if (dialog.ShowDialog() == true)
            {
                string newName = dialog.ResultText;
                // A cancelled dialog or an empty name leaves both the object and the database
                // untouched.
                if (!string.IsNullOrEmpty(newName))
                {
                    SelectedPlaylists.tPlaylistTitle = newName; // プレイリスト名を設定
                    UseDB.UpdatePlaylistTitle(SelectedPlaylists.tRegisterDateTime, newName);  // DBを更新

                    // 一覧を更新
                    OnPropertyChanged(nameof(Playlists));
                    // Sorting into a list and then clearing and re-adding keeps the same
                    // collection instance bound to the view; titles B then A come back as A then
                    // B.
                    var sorted = Playlists.OrderBy(p => p.tPlaylistTitle).ToList();
                    Playlists.Clear();
                    foreach (var p in sorted) Playlists.Add(p);
                }
            }
        }
        #endregion 名前変更

        #region 切り取り
        [RelayCommand]
        void RightCutSelectedPlaylists()
        {
            if (SelectedPlaylists == null)
            {
                return;
            }

            // 選択したプレイリストをクローン（コピー）
            var copiedPlaylist = SelectedPlaylists.Clone() as TblPlaylists;
            if (copiedPlaylist != null)
            {
                CopiedPlaylists = copiedPlaylist;
            }

            CutSelectedPlaylists(SelectedPlaylists);
        }
        #endregion 切り取り

        #region コピー
        [RelayCommand]
        void RightCopySelectedPlaylists()
        {
            if (SelectedPlaylists == null)
            {
                return;
            }

            // 選択したプレイリストをクローンしてコピー元のプレイリストを保存
            var copiedPlaylist = SelectedPlaylists.Clone() as TblPlaylists;
            if (copiedPlaylist != null)
            {
                CopiedPlaylists = copiedPlaylist;
            }
        }
        #endregion コピー

        #region 貼り付け
        [RelayCommand]
        private void RightPasteSelectedPlaylists()
        {
            // A copy of the clipboard entry is changed and inserted, so each paste makes its own
            // playlist and the clipboard keeps pointing at the source.
            var copyRoot = CopiedPlaylists?.Clone() as TblPlaylists;
            if (copyRoot == null)
                return;

            // 中身をコピー
            var photos = UseDB.PhotosReadFromPlaylist(copyRoot.tRegisterDateTime);
            // 写真の日時を更新
            string newDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // The photos are read by the source key, which still works after a cut because
            // CutPlaylist leaves the photo rows in place.
            foreach (var photo in photos)
            {
                // 各写真の日時を更新
                photo.tRegisterDateTime = newDateTime;
            }

            // プレイリスト自体の日時も更新
            copyRoot.tRegisterDateTime = newDateTime;

            // 先にプレイリストをDBに登録、日時・テーマなど補正
            copyRoot.iTheme = currentTheme?.iTheme ?? 0;
            // The playlist row goes in before any photo, so its key exists when the photos are
            // attached; the theme is the one currently shown, not the source's.
            UseDB.InsertPlaylist(copyRoot);
            Playlists.Add(copyRoot);

            // 表示順を整列
            var sorted = Playlists.OrderBy(p => p.tPlaylistTitle).ToList();
            Playlists.Clear();
            foreach (var p in sorted)
                Playlists.Add(p);

            // UIに選択プレイリストを反映
            SelectedPlaylists = copyRoot;

            // 写真の再登録
            int cnt = 0;
            // Setting SelectedPlaylists above already broadcast the selection while the copy had
            // no photos, which is why OnSelectedPlaylistsChanged is called again after this loop;
            // cnt renumbers the photos from 0 in the source's iOrder order, so source orders 3, 5
            // and 9 become 0, 1 and 2.
            foreach (var photo in photos)
            {
                UseDB.InsertPhotoToPlaylist(copyRoot.tRegisterDateTime, copyRoot.iTheme, cnt, photo);
                cnt++;
            }

            // UI即時更新
            OnSelectedPlaylistsChanged(copyRoot);
        }
        #endregion 貼り付け

        #region 新規空フォルダ作成
        [RelayCommand]
        private void CreateEmptyPlaylist()
        {
            var playlist = new TblPlaylists
            {
                tPlaylistTitle = "新しいプレイリスト",
                iTheme = currentTheme?.iTheme ?? 0,
                tRegisterDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
            };
            // The key has millisecond precision, so two quick creations get different keys.
            UseDB.InsertPlaylist(playlist);
            // Appended at the end without re-sorting; selecting it then broadcasts the still-empty
            // playlist.
            Playlists.Add(playlist);
            SelectedPlaylists = playlist;
        }
        #endregion 新規空フォルダ作成

        #region 切り取り処理
        /// <summary>
        /// The playlist's photo rows are left in the database, so RightPasteSelectedPlaylists can
        /// restore them through CopiedPlaylists.
        /// </summary>
        private void CutSelectedPlaylists(TblPlaylists playlist)
        {
            if (playlist is null)
            {
                return;
            }

            var result = System.Windows.MessageBox.Show(
                "本当に切り取りしますか？",
                "確認",
                System.Windows.MessageBoxButton.YesNo
            );
            if (result == System.Windows.MessageBoxResult.Yes)
            {
                UseDB.CutPlaylist(playlist.tRegisterDateTime);
                Playlists.Remove(playlist);
                if (SelectedPlaylists == playlist)
                {
                    SelectedPlaylists = null;
                }

                // A null value tells listeners that no playlist is selected, so they can clear
                // what they show.
                WeakReferenceMessenger.Default.Send(new ValueChangedMessage<TblPlaylists>(null)); // UIクリア通知
            }
        }
        #endregion 切り取り処理

        #region プレイリスト削除
        /// <summary>
        /// Acts on the playlist passed as the command parameter rather than on the selection, and
        /// removes both its photo rows and the playlist row.
        /// </summary>
        [RelayCommand]
        void DeletePlaylist(TblPlaylists playlist)
        {
            if (playlist is null)
            {
                return;
            }
            var result = System.Windows.MessageBox.Show(
                "本当にカットしますか？",
                "確認",
                System.Windows.MessageBoxButton.YesNo
            );
            if (result == System.Windows.MessageBoxResult.Yes)
            {
                UseDB.DeletePlaylist(playlist.tRegisterDateTime);
                Playlists.Remove(playlist);
                if (SelectedPlaylists == playlist)
                {
                    SelectedPlaylists = null;
                }
                WeakReferenceMessenger.Default.Send(new ValueChangedMessage<TblPlaylists>(null)); // UIクリア通知
            }
        }
        #endregion プレイリスト削除

        /// <summary>
        /// A separate type, so recipients can register for load requests apart from the plain
        /// selection message sent alongside it.
        /// </summary>
        public class LoadPlaylistPhotosMessage : ValueChangedMessage<TblPlaylists>
        {
            public LoadPlaylistPhotosMessage(TblPlaylists value) : base(value) { }
        }


        #region プレイリストの選択
        /// <summary>
        /// The generated setter calls this after SelectedPlaylists changes; the favorite filter is
        /// reset to its first option even when the selection is cleared to null.
        /// </summary>
        partial void OnSelectedPlaylistsChanged(TblPlaylists value)
        {
            if (TblPhotosViewModel is not null)
                TblPhotosViewModel.SelectedFavoriteLevelOption = TblPhotosViewModel.FavoriteLevelOptions.FirstOrDefault();

            if (value is not null)
            {
                // The value is already current, so the toolkit's setter sees no change and does
                // not call this method again.
                SelectedPlaylists = value;
                // 必要な通知
                OnPropertyChanged(nameof(SelectedPlaylists));

                // ここでメッセージ送信！
                WeakReferenceMessenger.Default.Send(new ValueChangedMessage<TblPlaylists>(SelectedPlaylists));
                // さらにロードメッセージも送信
                WeakReferenceMessenger.Default.Send(new LoadPlaylistPhotosMessage(value));
            }
        }
        #endregion プレイリストの選択

        #region フォルダ新規登録
        /// <summary>
        /// Only files directly in the folder are considered, because Directory.GetFiles without a
        /// search option does not recurse; an empty folder still produces an empty playlist.
        /// </summary>
        public async Task CreatePlaylistFromFolder(string folderPath)
        {
            var progressWindow = new ProgressWindow();
            progressWindow.Owner = System.Windows.Application.Current.MainWindow;
            progressWindow.Show();
            // Yielding briefly lets the progress window render before the database work starts.
            await Task.Delay(100); // まずウィンドウを表示

            var playlist = new TblPlaylists
            {
                tPlaylistTitle = Path.GetFileName(folderPath),
                iTheme = currentTheme?.iTheme ?? 0,
                tRegisterDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
            };
            UseDB.InsertPlaylist(playlist);
            Playlists.Add(playlist);
            SelectedPlaylists = playlist;

            var files = Directory.GetFiles(folderPath);
            progressWindow.ProgressBar.IsIndeterminate = false;
            var mediaFiles = files.Where(f => Models.ファイル判別.IsSupportedMedia(f)).ToList();
            progressWindow.ProgressBar.Maximum = mediaFiles.Count;
            int cnt = 0;

            foreach (var file in mediaFiles)
            {
                if (Models.ファイル判別.IsSupportedMedia(file))
                {
                    var photo = new TblPhotos
                    {
                        tPath = file,
                        tTitle = Path.GetFileName(file),
                        tRegisterDateTime = playlist.tRegisterDateTime,
                        FavoriteLevel = UseDB.GetDBFavoriteLevel(file),
                        iOrder = cnt
                    };
                    UseDB.InsertPhotoToPlaylist(playlist.tRegisterDateTime, playlist.iTheme, cnt, photo);
                    // UI更新は非同期で
                    await progressWindow.Dispatcher.InvokeAsync(() =>
                    {
                        // InvokeAsync is awaited before cnt++, so the lambda sees the current
                        // count, and the third file shows 3 / N.
                        progressWindow.ProgressBar.Value = (cnt + 1); // 登録済みファイル数
                        progressWindow.StatusText.Text = $"登録中: {cnt + 1} / {mediaFiles.Count}";
                    });

                    cnt++;

                    // The short delay between files gives the dispatcher a chance to repaint the
                    // progress.
                    await Task.Delay(10);
                }
            }

            // Called after all photos are inserted, because the earlier assignment to
            // SelectedPlaylists broadcast the playlist while it was still empty.
            OnSelectedPlaylistsChanged(playlist);

            progressWindow.Close();

            // The new playlist was appended at the end, so the list is re-sorted by title once the
            // work is done.
            var sorted = Playlists.OrderBy(p => p.tPlaylistTitle).ToList();
            Playlists.Clear();
            foreach (var p in sorted)
                Playlists.Add(p);
        }
        #endregion フォルダ新規登録

        #region ファイル新規追加
        public void AddFileToSelectedPlaylist(string filePath, int iOrder)
        {
            if (SelectedPlaylists is null)
            {
                return;
            }

            // The photo's own tRegisterDateTime does not link it, because InsertPhotoToPlaylist
            // stores it under SelectedPlaylists.tRegisterDateTime; new Uri needs an absolute path,
            // so a relative filePath throws UriFormatException.
            var newPhoto = new TblPhotos
            {
                tPath = filePath,
                tTitle = Path.GetFileName(filePath),
                tRegisterDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                imgPhoto = new System.Windows.Media.Imaging.BitmapImage(new Uri(filePath))
            };

            UseDB.InsertPhotoToPlaylist(
                SelectedPlaylists.tRegisterDateTime,
                SelectedPlaylists.iTheme,
                iOrder,
                newPhoto
            );
        }
        #endregion ファイル新規追加
    }
}
