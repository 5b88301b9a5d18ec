/*
 * Shows an existing LibVLC MediaPlayer in a window spread over a given screen rectangle. On Loaded
 * it converts the rectangle through DpiHelper to set its position and size, then attaches the
 * player to videoView. If media is loaded but not playing, it starts playback and seeks to the
 * given time once the Playing event fires. The window takes ownership of the player and disposes
 * it on Escape or close.
 */
using System.Windows;
using LibVLCSharp.Shared;
using EvvaRo.Helper;
using Drawing = System.Drawing;

namespace EvvaRo.Views
{
    /// <summary>
    /// FullScreenWindow.xaml の相互作用ロジック
    /// </summary>
    /// <remarks>
    /// MediaPlayerのOutput先を変更する
    /// </remarks>
    public partial class FullScreenWindow : Window
    {
        private readonly MediaPlayer _mediaPlayer;
        private readonly Drawing.Rectangle _area;
        private readonly long _originalTime;

        /// <summary>
        /// The area is in pixels and is converted through DpiHelper before being applied;
        /// originalTime is in milliseconds, the unit of MediaPlayer.Time.
        /// </summary>
        public FullScreenWindow(MediaPlayer mediaPlayer, Drawing.Rectangle area, long originalTime)
        {
            InitializeComponent();

            _mediaPlayer = mediaPlayer;
            _area = area;

            Loaded += (_, __) =>
            {
                // 全画面サイズセット
                double width = DpiHelper.TransformPixelsToDipsX(_area.Width, this);
                double height = DpiHelper.TransformPixelsToDipsY(_area.Height, this);
                Left = DpiHelper.TransformPixelsToDipsX(_area.Left, this);
                Top = DpiHelper.TransformPixelsToDipsY(_area.Top, this);
                Width = width;
                Height = height;

                // VideoView に再アタッチ
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Clearing first makes the view drop any previous binding before the same
                    // player is assigned again.
                    videoView.MediaPlayer = null;
                    videoView.MediaPlayer = _mediaPlayer;

                    // 再生中でなければ Play
                    if (_mediaPlayer.Media != null && !_mediaPlayer.IsPlaying)
                    {
                        // Play starts the media asynchronously, so the position is applied once
                        // playback has begun, and only when it was not already playing.
                        EventHandler<EventArgs>? onPlaying = null;
                        onPlaying = (_, _) => Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Unsubscribing on the first Playing event makes the seek happen once,
                            // not on every later resume.
                            _mediaPlayer.Playing -= onPlaying;
                            // 呼び出し元から受け取った値で戻す
                            _mediaPlayer.Time = originalTime;
                        }));
                        _mediaPlayer.Playing += onPlaying;
                        _mediaPlayer.Play();
                    }
                }), System.Windows.Threading.DispatcherPriority.Loaded);
            };
            // ESC キー押下で閉じる
            KeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    // Escape disposes the player before closing; the Closed handler covers every
                    // other way of closing.
                    _mediaPlayer?.Dispose();
                    Close();
                }
            };

            Closed += (_, __) =>
            {
                // MediaPlayer を解放する
                _mediaPlayer?.Dispose();
            };
        }
    }
}
