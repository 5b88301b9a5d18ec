/*
 * Main window code-behind. It starts maximized and, once loaded, watches the video view model's
 * IsFullScreen flag. When the flag turns on, the window spreads as a topmost window over the
 * monitor under the mouse pointer; when it turns off, the window returns to a normal maximized
 * window. Escape clears the flag while a full-screen VideoPlayerPage is the content, and
 * navigations to a SlicedMoviePage pass the extra data to that page.
 */
using EvvaRo.ViewModels;
using System.Windows;
using System.Windows.Input;
using LibVLCSharp.Shared;
using EvvaRo.Helper;
using WinForms = System.Windows.Forms;
using Drawing = System.Drawing;

namespace EvvaRo.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// VideoPageViewModelオブジェクト
        /// </summary>
        public VideoPageViewModel VideoPageViewModel { get; set; }
        /// <summary>
        /// Last area passed to SetFullScreenToCurrentMonitor; it is static, so it is shared by
        /// every window given to that method.
        /// </summary>
        private static Drawing.Rectangle _area;

        /// <summary>
        /// 指定した領域いっぱいにウィンドウを全画面表示する
        /// </summary>
        /// <param name="window">対象のウィンドウ</param>
        /// <param name="area">表示領域</param>
        public static void SetFullScreenToCurrentMonitor(Window window, Drawing.Rectangle area)
        {
            _area = area;
            var screen = WinForms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(window).Handle);

            // ウィンドウスタイルと状態だけ変更
            window.WindowStyle = WindowStyle.None;
            window.ResizeMode = ResizeMode.NoResize;
            // The state goes to Normal before the bounds are set, because a maximized window does
            // not take its size from Left, Top, Width and Height.
            window.WindowState = WindowState.Normal;
            // The area comes in pixels from WinForms Screen bounds and passes through DpiHelper
            // before being used as WPF coordinates.
            double width = DpiHelper.TransformPixelsToDipsX(_area.Width, window);
            double height = DpiHelper.TransformPixelsToDipsY(_area.Height, window);
            window.Left = DpiHelper.TransformPixelsToDipsX(_area.Left, window);
            window.Top = DpiHelper.TransformPixelsToDipsY(_area.Top, window);

            // 最終的な全画面サイズセット
            window.Width = width;
            window.Height = height;

            window.Topmost = true;

            // メッセージボックス表示
            MessageBox.Show(
                "全画面表示を終了するには、ESCキーを押下してください。",
                "T_Player_MVVM",
                MessageBoxButton.OK,
                MessageBoxImage.Information
            );

        }
        /// <summary>
        /// アプリケーション名とバージョン：1.4.1
        /// </summary>
        public const string APP_NAME = "T_Player_MVVM 1.4.1";

        /// <summary>
        /// MainViewModelクラスのインスタンスを取得する
        /// </summary>
        public MainViewModel ViewModel { get; }

        /// <summary>
        /// MainWindowクラスのインスタンスを初期化する
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // ロード完了時にイベント登録
            Loaded += (_, _) =>
            {
                // App assigns VideoPageViewModel before Show, so it is available by Loaded; if it
                // is null, full-screen changes are never watched.
                if (VideoPageViewModel != null)
                {
                    VideoPageViewModel.PropertyChanged += (_, e) =>
                    {
                        if (e.PropertyName == nameof(VideoPageViewModel.IsFullScreen))
                        {
                            // Runs the window changes on the UI thread, whatever thread raised
                            // PropertyChanged.
                            Dispatcher.Invoke(() =>
                            {
                                if (VideoPageViewModel.IsFullScreen)
                                {
                                    // Full screen uses the monitor under the mouse pointer, which
                                    // need not be the one holding this window.
                                    var area = WinForms.Screen.FromPoint(WinForms.Cursor.Position).Bounds;
                                    SetFullScreenToCurrentMonitor(this, area);
                                }
                                else
                                {
                                    // 全画面解除 → 最大化表示に戻す
                                    WindowStyle = WindowStyle.SingleBorderWindow;
                                    // Leaving full screen always returns to maximized, not to any
                                    // earlier size or position.
                                    WindowState = WindowState.Maximized;
                                    ResizeMode = ResizeMode.CanResize;
                                    Topmost = false;
                                }
                            });
                        }
                    };
                }
            };

            // Escape キーで全画面解除するハンドラを追加
            this.PreviewKeyDown += (_, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    // VideoPlayerPage が表示されている場合
                    if (Content is VideoPlayerPage page &&
                        page.DataContext is VideoPageViewModel vm &&
                        vm.IsFullScreen)
                    {
                        // Handled is set only when full screen was on, so other Escape presses
                        // still reach the rest of the window.
                        vm.IsFullScreen = false;
                        e.Handled = true;
                    }
                }
            };

            // 基本情報を設定
            Title = APP_NAME;

            // ウィンドウをオーナーの中央に表示
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // ウインドウサイズ初期値：最大化
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// 画面遷移の追加データ（タイムスライスの対象）をSlicedMoviePageに渡す
        /// </summary>
        private void MainFrame_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Any navigation to a SlicedMoviePage must carry a TblPhotos as its extra data,
            // because that data is cast and passed to UpdatePhoto.
            if (e.Content is SlicedMoviePage page)
                page.UpdatePhoto((EvvaRo.Models.TblPhotos)e.ExtraData);
        }
    }

}
