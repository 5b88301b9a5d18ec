/*
 * Builds a strip of thumbnails for a movie: for the chosen interval it steps through the movie's
 * length, extracts one frame per step with ffmpeg, caches each as a JPEG under a folder tree in
 * the user's application data, and fills TimeSlices for binding. UpdatePhoto and every property
 * change of this view model start a new pass, and a generation counter makes an older pass stop at
 * its next loop check. Double-clicking a slice plays the source file on the video page and seeks
 * to the slice's time. Navigation reuses the page instances held by App.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using EvvaRo.Models;
using EvvaRo.Helper;
using System.Diagnostics;
using EvvaRo.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using static System.Runtime.InteropServices.JavaScript.JSType;
using System.Windows.Controls.Primitives;
using EvvaRo.Repositories;
using System.ComponentModel;
using Microsoft.Data.Sqlite;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;


namespace EvvaRo.ViewModels
{
    public partial class SlicedMoviePageViewModel : ObservableObject
    {
        /// <summary>
        /// Only cleared and appended to after construction; each item's S_TimePath points into the
        /// WorkArea cache.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<TimeSlice> timeSlices;

        /// <summary>
        /// Root of the thumbnail cache, fixed in the constructor; Get_thumbnail_name_Slice builds
        /// every cache path under it.
        /// </summary>
        private string WorkArea; // 一時保存場所

        // 生成の世代：新しい表示が始まると、前の生成は止まる
        private int スライス生成世代;

        /// <summary>
        /// Its 値 is the slice interval in seconds; null or 0 means no slices, and the list is
        /// cleared.
        /// </summary>
        [ObservableProperty]
        private MySliceTime selectedMySliceTime;
        [ObservableProperty]
        private ObservableCollection<MySliceTime> mySliceTimesList;

        [ObservableProperty]
        private TblPhotosModel tblPhotosModel;

        /// <summary>
        /// The getter creates a new RelayCommand on every read.
        /// </summary>
        public IRelayCommand<TimeSlice> SliceDoubleClickCommand
        {
            get
            {
                return new RelayCommand<TimeSlice>(slice =>
                {
                    if (slice == null) return;

                    var app = (App)Application.Current;
                    // S_Time is the "HH:mm:ss" text made in the loop, parsed back, e.g. "00:01:30"
                    // gives 90.
                    long position = (long)TimeSpan.Parse(slice.S_Time).TotalSeconds;

                    // If the video view model is not set, nothing plays, yet the frame still
                    // navigates.
                    app.VideoPageViewModelInstance?.PlayFile(slice.S_OriginalPath);
                    app.VideoPageViewModelInstance?.SeekWhenReady(position);

                    if (Application.Current.MainWindow is MainWindow mw)
                    {
                        mw.MainFrame.Navigate(app.VideoPlayerPageInstance);
                    }
                });
            }
        }

        public SlicedMoviePageViewModel(TblPhotosModel photosmodel, TblPhotosViewModel photosViewModel)//コンストラクタ
        {
            TimeSlices = new ObservableCollection<TimeSlice>();
            WorkArea = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "TalbeDex", "T_Player_MVVM", "Temp", "TimeSlices");
            // Seeds the picker with a copy of the predefined intervals.
            MySliceTimesList = new ObservableCollection<MySliceTime>(MySliceTime.PredefinedTimes);
            TblPhotosModel = photosmodel;
            // Creates the cache root up front; the call does nothing if it already exists.
            Directory.CreateDirectory(WorkArea);
        }

        [RelayCommand]
        private void NavigateToTargetPage(string target)
        {

            if (Application.Current.MainWindow is MainWindow mw)
            {
                // Pages come from App and are reused; any other target leaves the frame unchanged.
                Page? page = target switch
                {
                    "Playlists" => ((App)Application.Current).PlaylistsPageInstance,
                    "Video" => ((App)Application.Current).VideoPlayerPageInstance,
                    _ => null
                };

                if (page != null)
                {
                    mw.MainFrame.Navigate(page);
                }
            }
        }



        /// <summary>
        /// Clearing the interval also raises a property change, so for a movie the slices end up
        /// cleared until an interval is picked again; a null photo clears them directly.
        /// </summary>
        public void UpdatePhoto(TblPhotos photo)
        {
            //スライスの表示
            SelectedMySliceTime = null;
            if (photo == null)
            {
                TimeSlices.Clear();
                return;
            }
            タイムスライスの表示(photo);
        }

        /// <summary>
        /// Runs for every property change of this view model, including the interval picker; the
        /// photo comes from Application.Current.Properties, not from a field, and a missing key or
        /// another type does nothing.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)//プロパティ変更時の処理
        {
            base.OnPropertyChanged(e);

            if (Application.Current.Properties["現在のタイムスライス対象"] is TblPhotos photo)
            {
                タイムスライスの表示(photo);
            }
        }


        /// <summary>
        /// Maps a movie path and second to a cache file that mirrors the source folder, creating
        /// that folder. Example: C:\a\b\m.mp4 at 30 gives WorkArea\C\a\b\m_30.jpg.
        /// </summary>
        private string Get_thumbnail_name_Slice(string str, long second)//サムネイル名の取得
        {
            int pos = str.IndexOf(':');
            string Key1 = str.Substring(0, 1);
            string Key2 = str.Substring(3, str.Length - 3);


            // For a drive path such as C:\a\b\m.mp4, Key1 is "C" and Key2 is "a\b"; for C:\m.mp4 at
            // the root, Key2 is empty.
            if (pos > 0)
            {
                Key1 = str.Substring(0, pos);
                Key2 = str.Substring(pos + 2, str.Length - (pos + 2)).Substring(0, Math.Max(0, str.Substring(pos + 2, str.Length - (pos + 2)).LastIndexOf(@"\")));
            }

            // For a UNC path the first part becomes "_" plus the server name and Key2 the rest,
            // file name included, e.g. \\srv\share\m.mp4 at 30 gives
            // WorkArea\_srv\share\m.mp4\m_30.jpg.
            if (str.Substring(0, 2) == @"\\")
            {
                str = str.Substring(2, str.Length - 2);
                Key1 = string.Concat("_", str.AsSpan(0, str.IndexOf('\\')));
                Key2 = str.Substring(str.IndexOf('\\') + 1, str.Length - (str.IndexOf('\\') + 1));
            }

            // Only the file name of this string is used, so Key2 does not appear twice in the
            // result.
            string Uri_str = Key2 + @"\" + System.IO.Path.GetFileNameWithoutExtension(str) + "_" + second.ToString() + ".jpg";

            // フォルダを作る
            System.IO.Directory.CreateDirectory(WorkArea + @"\" + Key1 + @"\" + Key2);

            return WorkArea + @"\" + Key1 + @"\" + Key2 + @"\" + System.IO.Path.GetFileName(Uri_str);
        }

        /// <summary>
        /// Uses the same name derivation, so checking also creates the folder.
        /// </summary>
        private bool Is_exist_thumnail_Slice(string file_name, long second)//サムネイルの存在確認
        {
            return System.IO.File.Exists(Get_thumbnail_name_Slice(file_name, second));
        }

        /// <summary>
        /// async void: an exception here cannot reach the caller, so it is shown here. A newer call
        /// stops an older one at its next step, so only the newest fills TimeSlices.
        /// </summary>
        private async void タイムスライスの表示(TblPhotos? photo)
        {
            // Taking a new generation here makes any running pass stop at its next check.
            int 世代 = ++スライス生成世代;
            double 経過秒数;
            string thumbnail_name;
            string 再生位置表示;

            //タイムスライスの生成
            if (!ファイル判別.Is_Movie(photo.tPath))
            {
                return;
            }

            TimeSpan? duration = VideoInfoHelper.GetVideoDuration(photo.tPath);
            if (duration == null) return;
            // Length in milliseconds, compared later against elapsed seconds times 1000.
            long 再生長 = (long)duration.Value.TotalMilliseconds;

            int スライス間隔 = 0;
            var selectedItem = SelectedMySliceTime;
            if (selectedItem != null)
            {
                スライス間隔 = selectedItem.値;
            }

            if (スライス間隔 == 0)
            {
                TimeSlices.Clear();
                return;
            }

            ProgressWindowSlices? progressWindowSlices = null;

            try
            {

                progressWindowSlices = new ProgressWindowSlices
                {
                    Owner = Application.Current.MainWindow
                };

                progressWindowSlices.Show();

                // Yields to the dispatcher so the progress window can show before the loop starts.
                await Task.Delay(100);

                TimeSlices.Clear();

                progressWindowSlices.ProgressBar.IsIndeterminate = false;
                // Example: 125,000 ms at 30 s gives 125/30 = 4 by integer division, plus 1 is 5,
                // matching slices at 0, 30, 60, 90 and 120.
                int progressbarMaximum = (int)( 再生長 / 1000 / スライス間隔 ) + 1;
                progressWindowSlices.ProgressBar.Maximum = progressbarMaximum;

                int cnt = 0;

                経過秒数 = 0F;
                // Stops at the end of the movie or as soon as a newer pass has started.
                while (経過秒数 < 再生長 / 1000d && 世代 == スライス生成世代)
                {
                    // Frames already in the cache are reused; only missing ones run ffmpeg.
                    if (!Is_exist_thumnail_Slice(photo.tPath, (int)経過秒数))
                    {
                        using (var bitmap = Get動画サムネイル320(photo.tPath, (int)経過秒数))
                        {
                            try
                            {
                                string savePath = Get_thumbnail_name_Slice(photo.tPath, (int)経過秒数);

                                // JPEG encoder at quality 90; a save error is swallowed and the
                                // slice is still added.
                                var encoder = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
                                var encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
                                encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 90L);

                                bitmap?.Save(savePath, encoder, encoderParams);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Midnight plus the elapsed seconds gives the clock text, e.g. 90 becomes
                    // "00:01:30".
                    再生位置表示 = new DateTime().AddSeconds(経過秒数).ToString("HH:mm:ss");
                    thumbnail_name = Get_thumbnail_name_Slice(photo.tPath, (int)経過秒数);

                    var ts = new TimeSlice
                    {
                        S_OriginalPath = photo.tPath,
                        S_TimePath = thumbnail_name,
                        D_Time = 経過秒数,
                        S_Time = 再生位置表示
                    };

                    TimeSlices.Add(ts);

                    経過秒数 += スライス間隔;

                    // Awaited before cnt++, so the lambda reads this slice's count.
                    await progressWindowSlices.Dispatcher.InvokeAsync(() =>
                    {
                        // プログレスバー更新
                        progressWindowSlices.ProgressBar.Value = cnt + 1;
                        progressWindowSlices.StatusText.Text = $"作成中: {cnt + 1} / {progressbarMaximum}";
                    });

                    cnt++;

                    // Yields between frames so the UI stays responsive and a newer pass can bump
                    // the generation.
                    await Task.Delay(10);
                }

                // A superseded pass also reaches this line and closes its own window.
                progressWindowSlices.Close();
            }
            catch (Exception ex)
            {
                // Any failure closes the window and reports the message instead of escaping async
                // void.
                progressWindowSlices?.Close();
                MessageBox.Show("タイムスライスを作成できませんでした。\n" + ex.Message, "T_Player_MVVM", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        [RelayCommand]
        private void SyncSlicedMovie()
        {
        }

        /// <summary>
        /// Runs ffmpeg from the DLLs folder under the application base directory, seeks to the
        /// given second, scales one frame to 320x180 and reads it from standard output.
        /// ArgumentList passes each argument separately, so paths with spaces need no quoting.
        /// Returns null for a negative second, a non-movie or an undecodable frame.
        /// </summary>
        public System.Drawing.Bitmap? Get動画サムネイル320(string filePath, int 経過秒数)
        {
            if (経過秒数 < 0) return null;

            if (!ファイル判別.Is_Movie(filePath)) return null;

            using var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DLLs\ffmpeg.exe");
            process.StartInfo.ArgumentList.Add("-ss");
            process.StartInfo.ArgumentList.Add(経過秒数.ToString());
            process.StartInfo.ArgumentList.Add("-i");
            process.StartInfo.ArgumentList.Add(filePath);
            process.StartInfo.ArgumentList.Add("-vframes");
            process.StartInfo.ArgumentList.Add("1");
            process.StartInfo.ArgumentList.Add("-s");
            process.StartInfo.ArgumentList.Add("320x180");
            process.StartInfo.ArgumentList.Add("-f");
            process.StartInfo.ArgumentList.Add("image2");
            process.StartInfo.ArgumentList.Add("pipe:1");
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;

            process.Start();

            try
            {
                return new System.Drawing.Bitmap(process.StandardOutput.BaseStream);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Same extraction at the source resolution, but a decode failure yields a 1x1 bitmap
        /// instead of null.
        /// </summary>
        public System.Drawing.Bitmap? Get動画サムネイルBitmap(string filePath, int 経過秒数)
        {
            if (経過秒数 < 0) return null;

            if (!ファイル判別.Is_Movie(filePath)) return null;
            using var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DLLs\ffmpeg.exe");
            process.StartInfo.ArgumentList.Add("-ss");
            process.StartInfo.ArgumentList.Add(経過秒数.ToString());
            process.StartInfo.ArgumentList.Add("-i");
            process.StartInfo.ArgumentList.Add(filePath);
            process.StartInfo.ArgumentList.Add("-vframes");
            process.StartInfo.ArgumentList.Add("1");
            process.StartInfo.ArgumentList.Add("-f");
            process.StartInfo.ArgumentList.Add("image2");
            process.StartInfo.ArgumentList.Add("pipe:1");

            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;

            process.Start();

            System.Drawing.Bitmap? thumbnail = null;
            try
            {
                thumbnail = new System.Drawing.Bitmap(process.StandardOutput.BaseStream);
            }
            catch
            {
                thumbnail = new System.Drawing.Bitmap(1, 1);
            }
            return thumbnail;
        }




    }
}
