/*
 * Main-window view model for a WPF media library. Its commands switch the main frame between
 * pages, open dialogs, convert the selected videos to MP3 with ffmpeg, set favorite levels, sync a
 * playlist with its folder on disk, and pass theme, history and playlist button presses to the
 * photo and playlist view models. Selection comes in through ExternalSelectedPhotos, which the MP3
 * and favorite commands read. After playlist or theme changes, fresh lists are re-read through
 * UseDB and broadcast with WeakReferenceMessenger so that registered view models can refresh. A
 * static helper chain turns a file path into a frozen thumbnail, caching video frames under the
 * roaming application data folder.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Runtime.Versioning;
using EvvaRo.Repositories;
using EvvaRo.Views;
using EvvaRo.Models;
using EvvaRo.Utilities;
using SharpDX.DirectInput;

namespace EvvaRo.ViewModels
{
    public partial class MainViewModel
    {
        /// <summary>
        /// スライス静止画のページへ表示を切り替えます
        /// </summary>
        [RelayCommand]
        private void DisplaySlicedMoviePage()
        {
            // The casts assume the running Application is App and its main window is a MainWindow;
            // either cast throws otherwise. The selected photo is passed as Navigate's extra data,
            // so the target page can read it from the navigation events. When no page instance
            // exists, the command does nothing.
            var app = (App)Application.Current!;
            var win = (MainWindow)app.MainWindow!;
            if (app.SlicedMoviePageInstance != null)
                win.MainFrame.Navigate(app.SlicedMoviePageInstance,this.TblPhotosViewModel.SelectedPhoto);
        }

    }

    public partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Name of the subfolder under the roaming application data folder in which str_work_area
        /// keeps the cached video thumbnails.
        /// </summary>
        private const string db_BGV = "T_BGV3";

        //テーマのViewModel
        public TblThemeViewModel TblThemeViewModel { get; }

        //静止画のViewModel
        public TblPhotosViewModel TblPhotosViewModel { get; }

        //その他のfield
        readonly private static string str_work_area = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + db_BGV;

        /// <summary>
        /// Injected view models kept for the read-only properties further down, which expose the
        /// playlist pair.
        /// </summary>
        private readonly TblThemeViewModel _themeViewModel;
        private readonly TblPlaylistsViewModel _playlistsViewModel;
        private readonly TblPhotosViewModel _photosViewModel;
        private readonly PlaylistsPageViewModel _playlistsPageViewModel;

        //外部向けのプロパティ
        public ObservableCollection<TblPhotos> ExternalSelectedPhotos { get; set; } = new ObservableCollection<TblPhotos>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainViewModel(TblThemeViewModel themeViewModel,TblPlaylistsViewModel playlistsViewModel,TblPhotosViewModel photosViewModel, PlaylistsPageViewModel playlistsPageViewModel, JoyPadViewModel joyPadViewModel)
        {
            TblPhotosViewModel = photosViewModel;
            TblThemeViewModel = themeViewModel;

            _themeViewModel = themeViewModel;
            _playlistsViewModel = playlistsViewModel;
            _photosViewModel = photosViewModel;
            _playlistsPageViewModel = playlistsPageViewModel;

        }

        

        /// <summary>
        /// MP3化：選択されているすべての動画をmp3化します
        /// </summary>
        [RelayCommand]
        public async Task OutputMP3()
        {
            // 処理開始のバリデーション
            if (ExternalSelectedPhotos.Count == 0)
            {
                // With nothing selected, the user gets a warning and the method returns before any
                // progress window is created.
                MessageBox.Show("出力するサムネイルを指定してください。",
                                "T_Player_MVVM",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return;
            }

            // 進捗用ウィンドウを用意
            var ProgressOutputMP3Window = new ProgressOutputMP3Window();
            ProgressOutputMP3Window.Owner = Application.Current.MainWindow;
            ProgressOutputMP3Window.Show();

            // Showをすぐに実行してしまうとProgressBarの初期値（最大値）が反映されないため少し待つ
            // This short wait lets the window render before Maximum is set. Without it, the
            // initial value of the bar is not reflected.
            await Task.Delay(100);
            // Maximum is the selection count at the start. For example, with three items selected
            // Maximum is 3, and each finished conversion moves Value to 1, 2 and then 3.
            ProgressOutputMP3Window.ProgressBar.IsIndeterminate = false;
            ProgressOutputMP3Window.ProgressBar.Maximum = ExternalSelectedPhotos.Count;
            // Counts finished conversions; the status text shows count + 1 because the update runs
            // before the increment.
            int count = 0;
            // ここからループ処理（変換中も選択を変えられるので、開始時の選択の写しを回す）
            foreach (var photo in ExternalSelectedPhotos.ToList())
            {
                // MP3出力処理（ffmpeg の終了待ちで画面を止めないよう、別スレッドで行う）
                await Task.Run(() => OutputMP3(photo.tPath));
                // 進捗状況を更新
                await ProgressOutputMP3Window.Dispatcher.InvokeAsync(() =>
                {
                    // The update goes through the progress window's dispatcher because its
                    // controls belong to the UI thread.
                    ProgressOutputMP3Window.ProgressBar.Value = count + 1;
                    ProgressOutputMP3Window.StatusText.Text = $"登録中: {count + 1} / {ExternalSelectedPhotos.Count}";
                });
                // The increment comes after the awaited UI update, so the closure has already read
                // the old count.
                count++;

                // 少し待機
                await Task.Delay(10);
            }

            // 進捗用ウィンドウを閉じる
            ProgressOutputMP3Window.Close();

            // 出力先フォルダをエクスプローラーで開く
            string outputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + "T_Player_MVVM";
            // This is the same folder the conversion helper writes into. CreateDirectory does
            // nothing when the folder exists and makes sure there is something to open.
            Directory.CreateDirectory(outputFolder);
            // With UseShellExecute the folder path goes to the Windows shell, which opens it in
            // File Explorer.
            System.Diagnostics.Process.Start(
                        new System.Diagnostics.ProcessStartInfo
                        {
                            FileName = outputFolder,
                            UseShellExecute = true
                        }
                    );

        }

        /// <summary>
        /// ffmpegを使ってmp3ファイルを抽出し、ファイルを出力します
        /// </summary>
        /// <param name="InputFileName"></param>
        /// <returns></returns>
        string OutputMP3(string InputFileName)
        {
            // ① 出力先フォルダを作成
            string outputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + "T_Player_MVVM";
            // The output name is the input's base name with .mp3. For example, "C:\v\clip.mp4"
            // becomes "<Desktop>\T_Player_MVVM\clip.mp3". Inputs with the same base name in
            // different folders map to one output, and -y lets the later one overwrite the
            // earlier.
            Directory.CreateDirectory(outputFolder);

            // ② 出力ファイル名を決定（入力ファイル名＋拡張子変更）
            string outputFile = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(InputFileName) + ".mp3");

            // ③ ffmpegの引数作成
            string[] ffmpegArguments =
                { "-y", "-vn", "-i", InputFileName, outputFile, "-c", "copy" };

            // ④ プロセス起動（ffmpeg）
            using (var proc = new Process())
            {
                // ffmpeg is resolved against the executable's folder. ArgumentList passes each
                // entry as one argument, so paths containing spaces arrive intact.
                proc.StartInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DLLs/ffmpeg.exe"),
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };
                // -y overwrites an existing output without prompting, -vn drops the video stream,
                // and -i names the input file.
                foreach (var argument in ffmpegArguments)
                {
                    proc.StartInfo.ArgumentList.Add(argument);
                }

                // If ffmpeg.exe is not at the combined path, Start throws. The exception passes
                // through Task.Run to the await in the command, which ends the loop.
                proc.Start();
                // Each conversion blocks its worker thread until ffmpeg exits; the caller awaits
                // each one, so videos are processed one at a time, in selection order.
                proc.WaitForExit();
            }
            // Returns the folder rather than the file path; the command above ignores the result.
            return outputFolder;
        }

        /// <summary>
        /// DBにお気に入り度を登録します
        /// </summary>
        /// <param name="parameter">0～5</param>
        [RelayCommand]
        public void SetFavoriteLevelForSelectedPhotos(object parameter)
        {
            int favoriteLevel;
            // ToString followed by TryParse accepts either a string such as "3" or a boxed int. A
            // null or non-numeric parameter leaves every photo unchanged.
            if (parameter != null && int.TryParse(parameter.ToString(), out favoriteLevel))
            {
                foreach (TblPhotos selectedPhoto in ExternalSelectedPhotos)
                {
                    selectedPhoto.FavoriteLevel = favoriteLevel;
                    // For example, level 3 gives "★★★" and level 0 gives an empty string. new
                    // string requires a count of zero or more, so the level must not be negative.
                    selectedPhoto.FavoriteStars = new string('★', favoriteLevel);
                    // The model and the database call are updated one selected photo at a time,
                    // and tPath is taken as non-null.
                    UseDB.SetDBFavoriteLevel(selectedPhoto.tPath!, favoriteLevel);
                }
            }
        }

        /// <summary>
        /// プレイリストを同期する
        /// </summary>
        [RelayCommand]
        private async Task PlaylistSync(TblPlaylists? selectedPlaylist)
        {
            // Without a playlist there is nothing to sync.
            if (selectedPlaylist == null)
            {
                return;
            }

            // 既存の写真リストを取得（PathリストとDB上の最大順序を取得）
            var existingPhotos = UseDB.PhotosReadFromPlaylist(selectedPlaylist.tRegisterDateTime);
            // The playlist's folder comes from its first photo's path alone. An empty playlist, a
            // first photo without a path, or a missing folder ends the sync quietly, with no
            // completion message.
            var firstPhoto = existingPhotos.FirstOrDefault();
            if (firstPhoto == null || string.IsNullOrEmpty(firstPhoto.tPath))
            {
                return;
            }
            string? sourceDir = System.IO.Path.GetDirectoryName(firstPhoto.tPath);

            if (string.IsNullOrEmpty(sourceDir) || !Directory.Exists(sourceDir))
            {
                return;
            }

            // フォルダ内の対象ファイルを取得
            var allFiles = Directory.GetFiles(sourceDir)
                .Where(f => ファイル判別.IsSupportedMedia(f))
                .ToList();

            // 「フォルダにあるが、プレイリストにない」ファイルを抽出
            var newFiles = allFiles.Where(f => !existingPhotos.Any(p => p.tPath == f)).ToList();
            // New items are numbered after the current highest order. With a maximum of 7, two new
            // files get 8 and 9 through the pre-increment. A file counts as new when no existing
            // tPath equals its path string exactly.
            int maxOrder = UseDB.GetMaxOrderInPlaylist(selectedPlaylist.tRegisterDateTime);

            foreach (var file in newFiles)
            {
                // Each file's thumbnail is awaited before its insert, so files are added one at a
                // time, in the order Directory.GetFiles returned them.
                var newPhoto = new TblPhotos
                {
                    tPath = file,
                    tTitle = System.IO.Path.GetFileName(file),
                    tRegisterDateTime = selectedPlaylist.tRegisterDateTime,
                    imgPhoto = await 静止画を返すAsync(file)
                };
                UseDB.InsertPhotoToPlaylist(selectedPlaylist.tRegisterDateTime,
                    selectedPlaylist.iTheme,
                    ++maxOrder,
                    newPhoto);
            }

            // 追加があったことをUIに通知
            MessageBox.Show($"{newFiles.Count} 件の新しい項目を追加しました。", "同期完了");

            //最新反映
            var PhotosList = UseDB.PhotosReadFromPlaylist(selectedPlaylist.tRegisterDateTime);

            // 他のViewModelにメッセージを送信
            WeakReferenceMessenger.Default.Send(
               new ValueChangedMessage<System.Collections.Generic.List<TblPhotos>>(PhotosList)
            );
        }

        /// <summary>
        /// ビデオプレイヤーのページへ表示を切り替えます
        /// </summary>
        [RelayCommand]
        private void DisplayVideoPage()
        {
            // Works like DisplaySlicedMoviePage but passes no extra data; nothing happens when the
            // page instance is null.
            var app = (App)System.Windows.Application.Current!;
            var win = (MainWindow)app.MainWindow!;
            if (app.VideoPlayerPageInstance != null)
                win.MainFrame.Navigate(app.VideoPlayerPageInstance);
        }

        /// <summary>
        /// バージョン情報を表示します
        /// </summary>
        [RelayCommand]
        private void ExecuteShowAboutWindow()
        {
            // With the main window as Owner, the dialog stays above it. ShowDialog blocks until
            // the window closes.
            var aboutWindow = new AboutWindow
            {
                Owner = Application.Current.MainWindow
            };
            aboutWindow.ShowDialog();

        }

        /// <summary>
        /// テーマ編集ウィンドウを表示します
        /// </summary>
        [RelayCommand]
        private void ExecuteShowEditThemeWindow()
        {
            // A fresh view model is created for each opening of the editor.
            EditThemeWindowViewModel editThemeWindowViewModel = new EditThemeWindowViewModel();
            var win = new EditThemeWindow
            {
                DataContext = editThemeWindowViewModel,
                Owner = Application.Current.MainWindow
            };

            win.ShowDialog();

            // The themes are re-read after the modal editor closes, whatever its result, and
            // broadcast as an ObservableCollection<TblTheme> to every registered recipient.
            ObservableCollection<TblTheme> themeList = UseDB.ThemesReadFromDB();

            // 他のViewModelにメッセージを送信
            WeakReferenceMessenger.Default.Send(
               new ValueChangedMessage<ObservableCollection<TblTheme>>(themeList)
            );
        }

        /// <summary>
        /// アプリケーションを終了します
        /// </summary>
        [RelayCommand]
        private void ExecuteExit()
        {
            // Ends the process with exit code 0 at once, instead of going through
            // Application.Shutdown.
            Environment.Exit(0);
        }

        /// <summary>
        /// プレイリストページを表示します
        /// </summary>
        public TblPlaylistsView? PlaylistsViewInstance { get; set; }

        /// <summary>
        /// プレイリストビューモデルを取得します。
        /// </summary>
        public TblPlaylistsViewModel TblPlaylistsViewModel => _playlistsViewModel;

        /// <summary>
        /// プレイリストページビューモデルを取得します。
        /// </summary>
        public PlaylistsPageViewModel? PlaylistsPageViewModel => _playlistsPageViewModel;


        #region リストボックス
        /// <summary>
        /// テーマコマンド:「ALL写真」ボタンの処理
        /// </summary>
        [RelayCommand]
        public void ShowThemeAllPhotos()
        {
            //プレイリストボタンの選択を解除
            TblPlaylistsViewModel.SelectedPlaylists = null;

            //すべての写真
            TblTheme? selectedTheme = TblThemeViewModel.SelectedTheme;
            // The playlist selection is cleared first so no playlist stays selected next to the
            // theme view. selectedTheme may be null and is passed on unchanged.
            TblPhotosViewModel.ShowThemeAllPhotos(selectedTheme);
        }

        /// <summary>
        /// プレイリストコマンド:「再生履歴TOP100」ボタンの処理
        /// </summary>
        [RelayCommand]
        public void ShowHistoryTOP100()
        {
            //プレイリストボタンの選択を解除
            TblPlaylistsViewModel.SelectedPlaylists = null;

            //再生履歴100
            TblPhotosViewModel.ShowHistoryTOP100();
        }

        /// <summary>
        /// プレイリストコマンド:「再生履歴」ボタンの処理
        /// </summary>
        [RelayCommand]
        public void ShowHistory()
        {
            //プレイリストボタンの選択を解除
            TblPlaylistsViewModel.SelectedPlaylists = null;

            //再生履歴
            TblPhotosViewModel.ShowHistory();
        }

        /// <summary>
        /// プレイリストコマンド
        /// </summary>
        [RelayCommand]
        public void ShowPlaylistPhotos()
        {
            //プレイリストボタンが選択されているか？
            var selected = TblPlaylistsViewModel.SelectedPlaylists;
            // With no playlist selected, the command does nothing.
            if (selected != null)
            {
                //写真一覧
                TblPhotosViewModel.LoadPlaylistPhotos(selected);

                // After loading, the favorite-level filter goes back to the first option, or to
                // null if there are no options.
                TblPhotosViewModel.SelectedFavoriteLevelOption = TblPhotosViewModel.FavoriteLevelOptions.FirstOrDefault();
            }

        }
        #endregion
    }

    public partial class MainViewModel
    {
        /// <summary>
        /// 静止画を出力します
        /// </summary>
        /// <param name="P_S_Path"></param>
        /// <returns></returns>
        internal static async Task<BitmapImage> 静止画を返すAsync(string P_S_Path)
        {
            // Every early exit and failure gives an empty BitmapImage instead of null or an
            // exception, so callers always get an object. The kind is read from
            // FileType.GetFileType, called again for each check. Only the picture branch awaits;
            // the other branches finish on the calling thread.
            if (P_S_Path == "")
            {
                return new BitmapImage();
            }
            if (!File.Exists(P_S_Path))
            {
                return new BitmapImage();
            }

            if (new FileType().GetFileType(P_S_Path) == "UnKnownFile")
            {
                return new BitmapImage();
            }

            if (new FileType().GetFileType(P_S_Path) == "MusicFile")
            {
                try
                {
                    var image2 = new BitmapImage(
                        new Uri("pack://application:,,,/EvvaRo;component/Resources/Imagaes/onpu3.bmp"));
                    // Freeze makes the bitmap read-only, so threads other than the creating one
                    // can use it.
                    image2.Freeze();
                    return image2;
                }
                catch
                {
                    return new BitmapImage();
                }
            }


            if (new FileType().GetFileType(P_S_Path) == "PictureFile")
            {
                try
                {
                    // Pictures are decoded on a thread-pool thread. OnLoad reads the whole file
                    // during EndInit, so the file is not kept open. IgnoreImageCache forces a
                    // fresh read even for a path loaded before. Freeze is needed to hand the
                    // bitmap back across threads.
                    return await Task.Run(() =>
                    {
                        var image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(P_S_Path, UriKind.Absolute);
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                        image.EndInit();
                        image.Freeze();
                        return image;
                    });
                }
                catch
                {
                    return new BitmapImage();
                }
            }

            if (new FileType().GetFileType(P_S_Path) == "MovieFile")
            {
                if (P_S_Path == System.String.Empty)
                {
                    return new BitmapImage();
                }
                try
                {
                    // Video frames are cached: ImageExtractor runs only when no file exists at the
                    // computed thumbnail path, and then the cached file is loaded. Any extraction
                    // or load error lands in the catch and gives an empty image.
                    if (Is_exist_thumnail(P_S_Path) == false)
                    {
                        //作る
                        new ImageExtractor().ExtractImageToLocalStorage(P_S_Path, Get_thumbnail_name(P_S_Path));
                    }
                    BitmapImage image2 = MakeBitmapImageFromPath(Get_thumbnail_name(P_S_Path));
                    image2.Freeze();
                    return image2;
                }
                catch
                {
                    return new BitmapImage();
                }
            }
            return new BitmapImage();
        }

        /// <summary>
        /// サムネイルのファイル名を作成します
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string Get_thumbnail_name(string str)
        {
            //キャプチャのファイル名に使えない文字は削除する、以後ファイル名は文字を消した前提で行う
            //ローカルハードディスクの場合
            int index_thumbnail = str.IndexOf(':');
            //ドライブ名
            string driveName = str.Substring(0, 1);
            //ファイル名
            string fileName = str.Substring(3, str.Length - 3);
            // Maps a media path to a cache path under str_work_area. For example, in
            // "D:\Movies\Sub\clip.mp4" the colon is at index 1, so driveName is "D" and fileName
            // is "Movies\Sub\clip.mp4". Below, fileName is cut to "Movies\Sub" and the result is
            // "<work>\D\Movies\Sub\clip.mp4.jpg".
            if (index_thumbnail > 0)
            {
                //ドライブ名
                driveName = str.Substring(0, index_thumbnail);
                //ファイル名
                fileName = str.Substring(index_thumbnail + 2, str.Length - (index_thumbnail + 2));
            }

            //UNCネットワークの場合、"\\192.168.1.33\public\1\2.mp4"のようにネットワークドライブ名が記載されているのでその形式を想定
            if (str.Substring(0, 2) == "\\\\")
            {
                // UNC example: "\\srv\share\a.mp4" loses its leading backslashes and becomes
                // "srv\share\a.mp4". driveName becomes "_srv" and fileName "share\a.mp4", giving
                // "<work>\_srv\share\a.mp4.jpg". Because str is reassigned here, the base-name
                // lines below read the shortened string.
                str = str.Substring(2, str.Length - 2);
                string ServerName = string.Concat("_", str.AsSpan(0, str.IndexOf('\\')));
                driveName = ServerName;
                fileName = str.Substring(str.IndexOf('\\') + 1, str.Length - (str.IndexOf('\\') + 1));
            }

            //ファイル名
            string strLocalStoragePath = str.Substring(str.LastIndexOf('\\') + 1, str.Length - (str.LastIndexOf('\\') + 1));
            //拡張子を削除
            strLocalStoragePath = strLocalStoragePath.Substring(0, strLocalStoragePath.LastIndexOf('.'));


            //相対パスを削除
            try
            {
                // A file directly under a drive, such as "D:\clip.mp4", leaves no backslash in
                // fileName, so Substring gets -1 and throws. The catch then sets an empty folder
                // part, and the thumbnail goes straight into the drive's folder. A base name
                // without a dot throws earlier, outside any catch, and the caller's catch turns
                // that into an empty image.
                fileName = fileName.Substring(0, fileName.LastIndexOf('\\'));
            }
            catch
            {
                fileName = "";
            }


            // CreateDirectory builds every missing level of the path and does nothing for levels
            // that already exist.
            Directory.CreateDirectory(str_work_area + "\\" + driveName + "\\" + fileName);// ディレクトリを作成

            // 拡張子も名前に残すので、同じフォルダの a.mp4 と a.mkv は別のサムネイルになる
            string OutPutFile = str_work_area + "\\" + driveName + "\\" + fileName + "\\" + strLocalStoragePath + Path.GetExtension(str) + ".jpg";

            return OutPutFile;
        }
        /// <summary>
        /// Computing the name also creates its folder, so checking for a thumbnail creates the
        /// folder as a side effect.
        /// </summary>
        private static bool Is_exist_thumnail(string file_name)
        {
            return File.Exists(Get_thumbnail_name(file_name));
        }
        /// <summary>
        /// BitmapImageを作成します
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static BitmapImage MakeBitmapImageFromPath(string path)
        {
            // Loads like the picture branch but without IgnoreImageCache. OnLoad still reads the
            // whole file during EndInit, so the thumbnail file is not left open after loading.
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(path, UriKind.Absolute);
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;

        }

    }
}
