/*
 * Bootstraps the application. OnStartup reads an optional media file path and a --start-time value
 * from the command line, creates the database tables, and builds the models and view models and
 * wires them together. It then shows the main window on either the playlists page or the video
 * player page. The resulting page and view model instances are kept in public properties of the
 * App instance. Once the main window has a native handle, CreateThumbnailToolbar adds taskbar
 * thumbnail buttons whose clicks run commands on the shared video view model.
 */
using EvvaRo.Models;
using EvvaRo.Repositories;
using EvvaRo.ViewModels;
using EvvaRo.Views;
using System.Windows;
using WinForms = System.Windows.Forms;
using Drawing = System.Drawing;
using Microsoft.WindowsAPICodePack.Taskbar;
using System.IO;

namespace EvvaRo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// スタートアップで表示する画像情報
        /// </summary>
        public TblPhotos? StartupPhoto { get; set; } = null;

        /// <summary>
        /// アプリケーション共通のPlaylistsPageクラスのインスタンス
        /// </summary>
        public PlaylistsPage PlaylistsPageInstance { get; private set; } = new PlaylistsPage();

        /// <summary>
        /// アプリケーション共通のSlicedMoviePageクラスのインスタンス
        /// </summary>
        public SlicedMoviePage SlicedMoviePageInstance { get; private set; } = new SlicedMoviePage();
        /// <summary>
        /// Has no initializer, so it stays null until OnStartup assigns it.
        /// </summary>
        public SlicedMoviePageViewModel SlicedMoviePageViewModelInstance { get; private set; }

        /// <summary>
        /// アプリケーション共通のVideoPlayerPageクラスのインスタンス
        /// </summary>
        public VideoPlayerPage VideoPlayerPageInstance { get; private set; } = new VideoPlayerPage();

        /// <summary>
        /// アプリケーション共通のVideoPageViewModelクラスのインスタンス
        /// </summary>
        public VideoPageViewModel VideoPageViewModelInstance { get; private set; }

        // 起動ファイル / 起動時間を保持するプロパティ
        public string? StartupFilePath { get; set; }
        /// <summary>
        /// Milliseconds taken from --start-time, or null when no parseable value was given; like
        /// StartupFilePath, it is set only when startup arguments were present.
        /// </summary>
        public long? StartupTime { get; set; } // 再生開始時間（ms）

        // TaskbarManager
        private TaskbarManager taskbarManager = TaskbarManager.Instance;

        /// <summary>
        /// Playボタン、前へボタン、次へボタンを、ThumbnailToolBarButtonクラスで追加する
        /// </summary>
        private void CreateThumbnailToolbar()
        {
            // Application.Current.MainWindow is the first window created, which is the one built
            // in OnStartup; this runs from that window's SourceInitialized handler, so its native
            // handle already exists.
            var handle = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;

            // アイコン Resources 内のアイコンを読み込む
            var iconPlay = new Drawing.Icon(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Icons", "PlayPause.ico"));
            // Each icon is read from Resources\Icons under the executable's folder; a missing or
            // unreadable file throws here, and the caller's catch reports it in a message box.
            var iconNext = new Drawing.Icon(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Icons", "次の再生.ico"));
            var iconPrevious = new Drawing.Icon(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Icons", "前の再生.ico"));
            var iconVolumeUp = new Drawing.Icon(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Icons", "VolumeUp.ico"));
            var iconVolumeDown = new Drawing.Icon(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Icons", "VolumeDown.ico"));

            // ボタン定義
            var btnPrevious = new ThumbnailToolBarButton(iconPrevious, "前の曲を再生");
            // Each click handler runs the matching command of the shared VideoPageViewModel with a
            // null parameter; the null-conditional skips the call if the view model was never
            // assigned.
            btnPrevious.Click += (s, e) => VideoPageViewModelInstance?.PlayPreviousVideoCommand.Execute(null);

            var btnPlay = new ThumbnailToolBarButton(iconPlay, "再生・一時停止");
            btnPlay.Click += (s, e) => VideoPageViewModelInstance?.PlayPauseVideoCommand.Execute(null);

            var btnNext = new ThumbnailToolBarButton(iconNext, "次の曲を再生");
            btnNext.Click += (s, e) => VideoPageViewModelInstance?.PlayNextVideoCommand.Execute(null);

            var btnVolumeUp = new ThumbnailToolBarButton(iconVolumeUp, "音量 Up");
            btnVolumeUp.Click += (s, e) => VideoPageViewModelInstance?.VolumeUpCommand.Execute(null);

            // The toolbar shows the buttons in the order passed to AddButtons below, volume down
            // first and next last, not in the order they are created here.
            var btnVolumeDown = new ThumbnailToolBarButton(iconVolumeDown, "音量 Down");
            btnVolumeDown.Click += (s, e) => VideoPageViewModelInstance?.VolumeDownCommand.Execute(null);

            // ボタンをツールバーに追加
            taskbarManager.ThumbnailToolBars.AddButtons(handle,
                btnVolumeDown, // 音量down
                btnVolumeUp, // 音量up
                btnPrevious,  // 前へ
                btnPlay,      // 再生/一時停止
                btnNext       // 次へ
            );
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Calling the base first raises the Startup event before any database or window work.
            base.OnStartup(e);

            // コマンドライン引数解析
            var (filePath, startTime) = ParseCommandLineArgs();
            // e.Args excludes the executable, so with no arguments both startup properties stay
            // null and the playlists page is shown. ParseCommandLineArgs reads the same arguments
            // from Environment and skips index 0 instead.
            if (e.Args.Length > 0)
            {
                StartupFilePath = filePath;
                StartupTime = startTime;
            }

            // DB 初期化
            UseDB.全テーブルの作成();

            // ViewModel / Page 初期化
            var themeModel = new TblThemeModel();
            var playlistsModel = new TblPlaylistsModel();
            // This single TblPhotosModel instance is passed to the photos, sliced movie and video
            // page view models, so all of them work on the same model object.
            var photosModel = new TblPhotosModel();
            var myHistoryModel = new TblMyHistoryModel();

            var themeVM = new TblThemeViewModel(themeModel);
            var playlistsVM = new TblPlaylistsViewModel(playlistsModel);
            var photosVM = new TblPhotosViewModel(photosModel, myHistoryModel);

            var slicedMoviePageVM = new SlicedMoviePageViewModel(photosModel, photosVM);
            var videoPageVM = new VideoPageViewModel(photosModel, photosVM);

            var playlistsPageVM = new PlaylistsPageViewModel(themeVM, playlistsVM, photosVM);
            // The joypad view model drives the video page and playlists page view models directly.
            var joyPadVM = new JoyPadViewModel(videoPageVM, playlistsPageVM);

            var mainVM = new MainViewModel(themeVM, playlistsVM, photosVM, playlistsPageVM, joyPadVM);

            // These replace the pages made by the property initializers, so the properties now
            // refer to new pages, each bound to its view model.
            SlicedMoviePageViewModelInstance = slicedMoviePageVM;
            SlicedMoviePageInstance = new SlicedMoviePage { DataContext = slicedMoviePageVM };
            VideoPageViewModelInstance = videoPageVM;
            VideoPlayerPageInstance = new VideoPlayerPage { DataContext = VideoPageViewModelInstance };
            PlaylistsPageInstance = new PlaylistsPage { DataContext = mainVM };

            // MainWindow 初期化
            var mainWindow = new MainWindow { DataContext = mainVM };

            // VM同士の接続
            playlistsVM.TblPhotosViewModel = photosVM;
            PlaylistsPageInstance.DataContext = mainVM;
            mainWindow.VideoPageViewModel = videoPageVM;

            // 起動時にページ切り替え
            if (StartupFilePath == null)
            {
                // A startup file path selects the video player page; without one, the playlists
                // page is shown.
                mainWindow.MainFrame.Navigate(PlaylistsPageInstance);
            }
            else
            {
                mainWindow.MainFrame.Navigate(VideoPlayerPageInstance);
            }

            // MainWindow が表示された後に ThumbnailToolbar を作る
            mainWindow.SourceInitialized += (s, ev) =>
            {
                // The toolbar needs the window's native handle, which exists from
                // SourceInitialized on. Any failure, such as a missing icon file, is shown in a
                // message box instead of stopping startup.
                try
                {
                    CreateThumbnailToolbar();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("ThumbnailToolbar 作成失敗: " + ex.Message);
                }
            };

            mainWindow.Show();
        }


        /// <summary>
        /// 本アプリケーションを関連付けしたドラッグ&ドロップ時にアプリケーションのパスを取得する
        /// </summary>
        /// <returns>本アプリケーションを関連付けしたドラッグ&ドロップ時のアプリケーションのパス</returns>
        string GetCommandLinePath()
        {
            var args = Environment.GetCommandLineArgs();

            // Index 0 is the executable, so the last argument is returned only when at least one
            // more exists; otherwise the result is an empty string.
            return args.Length > 1
                ? args[^1]
                : "";
        }

        /// <summary>
        /// 引数から Path と StartTime を取り出す
        /// </summary>
        private (string? Path, long? StartTime) ParseCommandLineArgs()
        {
            string[] args = Environment.GetCommandLineArgs();
            string? path = null;
            long? startTime = null; // デフォルト値 null

            // Starts at 1 to skip the executable path. An argument naming an existing file becomes
            // the path, and a later one replaces an earlier one. For example, an existing a.mp4
            // followed by --start-time=1500 gives (a.mp4, 1500).
            for (int i = 1; i < args.Length; i++)
            {
                // ファイルとして存在するなら Path
                if (File.Exists(args[i]))
                {
                    // The file check comes first, so an argument that is an existing file is never
                    // read as an option.
                    path = args[i];
                    continue;
                }

                // オプション形式: --start-time=12345
                if (args[i].StartsWith("--start-time="))
                {
                    string val = args[i].Substring("--start-time=".Length).Trim();
                    // If the value after '=' is empty, the next argument is used, so
                    // '--start-time=' followed by '2500' gives 2500. That next argument is still
                    // visited by the loop and, being neither a file nor an option, is ignored.
                    if (string.IsNullOrEmpty(val) && i + 1 < args.Length)
                        val = args[i + 1].Trim();

                    // A value that is not a whole number leaves startTime unchanged, so the last
                    // valid value wins.
                    if (long.TryParse(val, out long parsed))
                        startTime = parsed;

                    continue;
                }

                // スペース区切りの場合: --start-time 12345
                if (args[i] == "--start-time" && i + 1 < args.Length)
                {
                    // The number is visited again on the next pass and ignored; a trailing
                    // --start-time with nothing after it matches no branch.
                    if (long.TryParse(args[i + 1].Trim(), out long parsed))
                        startTime = parsed;

                    continue;
                }
            }

            // Either item is null when nothing matched.
            return (path, startTime);
        }
    }
}
