/*
 * Plays items through the LibVLC player owned by VideoPageModel and saves each start in the play
 * history. Player events arrive off the UI thread and are queued onto the dispatcher. There they
 * update the time, apply a seek that waits for playback to start, repeat a loop range and chain to
 * the next item. Next and previous follow the order of the photos model's list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using LibVLCSharp.Shared;
using EvvaRo.Models;
using EvvaRo.Repositories;
using EvvaRo.Views;

namespace EvvaRo.ViewModels
{
    public partial class VideoPageViewModel : ObservableObject
    {
        private readonly VideoPageModel _videoPageModel = new();
        /// <summary>
        /// Its Photos list gives the order for next and previous, and supplies the items that
        /// PlayFile reuses.
        /// </summary>
        private readonly TblPhotosModel _photosModel;

        // 再生中の項目
        private TblPhotos? currentPhoto;

        // 再生が始まった時に移る位置（ミリ秒）
        private long? pendingSeekTime;

        public MediaPlayer MediaPlayer => _videoPageModel.MediaPlayer;

        // 再生位置と再生長（ミリ秒）
        [ObservableProperty]
        private double currentTime;
        [ObservableProperty]
        private double totalTime;

        [ObservableProperty]
        private bool isSeriesPlay;
        [ObservableProperty]
        private bool isFullScreen;
        [ObservableProperty]
        private bool isLoop;

        // ループの開始と終了（ミリ秒）
        [ObservableProperty]
        private long loopStartTime;
        [ObservableProperty]
        private long loopEndTime;

        /// <summary>
        /// スライダーをドラッグしている間は、再生位置をスライダーに書かない
        /// </summary>
        public bool IsDraggingSlider { get; set; }

        public VideoPageViewModel(TblPhotosModel photosModel, TblPhotosViewModel photosViewModel)
        {
            _photosModel = photosModel;

            // LibVLC のイベントは LibVLC のスレッドで来るので、処理は Dispatcher に渡す
            MediaPlayer.TimeChanged += (s, e) => OnUiThread(() => OnTimeChanged(e.Time));
            MediaPlayer.LengthChanged += (s, e) => OnUiThread(() => TotalTime = e.Length);
            MediaPlayer.Playing += (s, e) => OnUiThread(() =>
            {
                // The pending seek is cleared before it is used, so later Playing events, such as
                // resuming from pause, do not jump back.
                if (pendingSeekTime is long time)
                {
                    pendingSeekTime = null;
                    MediaPlayer.Time = time;
                }
            });
            MediaPlayer.EndReached += (s, e) => OnUiThread(() =>
            {
                // At the last item PlayNeighbour finds no index, so playback stops.
                if (IsSeriesPlay)
                {
                    PlayNextVideo();
                }
            });
        }

        private static void OnUiThread(Action action)
        {
            Application.Current?.Dispatcher.BeginInvoke(action);
        }

        private void OnTimeChanged(long time)
        {
            if (!IsDraggingSlider)
            {
                CurrentTime = time;
            }
            // Example: with start 5000 and end 8000, a time of 8100 jumps back to 5000. An end
            // that is not after the start turns the loop off.
            if (IsLoop && LoopEndTime > LoopStartTime && time >= LoopEndTime)
            {
                MediaPlayer.Time = LoopStartTime;
            }
        }

        /// <summary>
        /// 項目を再生し、再生履歴に保存する。isResume の時は startTime（ミリ秒）から再生する
        /// </summary>
        public void PlayVideo(TblPhotos photo, long startTime = 0, bool isResume = false)
        {
            currentPhoto = photo;
            // A plain play clears any pending seek, so SeekWhenReady must be called after
            // PlayVideo, not before.
            pendingSeekTime = isResume ? startTime : null;
            using var media = new Media(_videoPageModel.LibVLC, photo.tPath, FromType.FromPath);
            MediaPlayer.Play(media);
            // Every start is recorded, including next, previous and series play.
            UseDB.SaveHistory(photo);
        }

        /// <summary>
        /// ファイルを再生：一覧に同じパスの項目があればその項目として再生する
        /// </summary>
        public void PlayFile(string path)
        {
            // Matching is by exact path string. A new item is not in the list, so next from it
            // plays item 0 and previous does nothing.
            PlayVideo(_photosModel.Photos.FirstOrDefault(p => p.tPath == path)
                ?? new TblPhotos { tPath = path, tTitle = Path.GetFileName(path) });
        }

        /// <summary>
        /// 開いたばかりのメディアの再生が始まってから、その秒へ移る
        /// </summary>
        public void SeekWhenReady(long seconds)
        {
            // Example: 90 seconds becomes a pending seek of 90000 ms.
            pendingSeekTime = seconds * 1000;
        }

        [RelayCommand]
        private void PlayPauseVideo()
        {
            if (MediaPlayer.IsPlaying)
            {
                MediaPlayer.SetPause(true);
            }
            else
            {
                MediaPlayer.Play();
            }
        }

        [RelayCommand]
        private void PlayNextVideo() => PlayNeighbour(1);

        [RelayCommand]
        private void PlayPreviousVideo() => PlayNeighbour(-1);

        private void PlayNeighbour(int step)
        {
            var photos = _photosModel.Photos;
            // Example: with the current item at 2 of 5, step 1 gives 3. At item 4, index 5 is out
            // of range and nothing plays.
            int index = (currentPhoto is null ? -1 : photos.IndexOf(currentPhoto)) + step;
            if (index >= 0 && index < photos.Count)
            {
                PlayVideo(photos[index]);
            }
        }

        [RelayCommand]
        private void VolumeUp()
        {
            // The volume moves in steps of 5 and stays within 0 to 100, so 98 goes to 100.
            MediaPlayer.Volume = Math.Min(MediaPlayer.Volume + 5, 100);
        }

        [RelayCommand]
        private void VolumeDown()
        {
            MediaPlayer.Volume = Math.Max(MediaPlayer.Volume - 5, 0);
        }

        // ゲームパッドが 50ms ごとに呼ぶので、一回は小さく動かす
        public void Rewind()
        {
            // At one call per 50 ms, holding the control moves 20 seconds per second.
            MediaPlayer.Time = Math.Max(MediaPlayer.Time - 1000, 0);
        }

        public void FastForward()
        {
            MediaPlayer.Time += 1000;
        }

        [RelayCommand]
        private void ToggleFullScreen()
        {
            IsFullScreen = !IsFullScreen;
        }

        [RelayCommand]
        private void Navigate(string pageName)
        {
            // Only "Playlists" is handled; other names do nothing.
            if (pageName == "Playlists" && Application.Current.MainWindow is MainWindow mw)
            {
                mw.MainFrame.Navigate(((App)Application.Current).PlaylistsPageInstance);
            }
        }
    }
}
