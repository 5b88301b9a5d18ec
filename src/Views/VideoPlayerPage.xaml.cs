/*
 * Code-behind for the video page. Once the page has loaded, it gives the view model's MediaPlayer
 * to videoView and plays any photo queued by PlayWhenReady; Page_Loaded separately plays a startup
 * file held by App. Escape, caught at the thread-message level, and Enter both leave full screen.
 * Dropping files plays the first supported one. The slider marks dragging and seeks on release,
 * the loop buttons capture the current time, and the cursor hides after four idle seconds over the
 * controls.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using EvvaRo.Models;
using EvvaRo.Repositories;
using EvvaRo.ViewModels;

namespace EvvaRo.Views
{
	public partial class VideoPlayerPage : Page
	{
		/// <summary>
		/// Holds a photo requested before the page loaded; the Loaded handler plays it and then
		/// clears it so it plays only once.
		/// </summary>
		private TblPhotos? pendingPhoto;
		private DispatcherTimer? mouseHideTimer;

		public VideoPlayerPage()
		{
			this.InitializeComponent();
			this.Loaded += (_, _) =>
			{
				this.videoView.Focus();
				// Thread-level preprocessing sees key messages before WPF routing, so Escape works
				// even while the video surface has focus. The handler is removed on Unloaded
				// because this static event would otherwise keep the page referenced.
				ComponentDispatcher.ThreadPreprocessMessage += OnThreadPreprocessMessage;
				if (this.DataContext is VideoPageViewModel viewModel)
				{
					// VideoView に MediaPlayer をバインド
					this.videoView.MediaPlayer = viewModel.MediaPlayer;
					// This runs after videoView has been given the MediaPlayer.
					if (this.pendingPhoto is not null)
					{
						viewModel.PlayVideo(this.pendingPhoto);
						this.pendingPhoto = null;
					}
				}
			};

			this.Unloaded += (_, _) =>
			{
				ComponentDispatcher.ThreadPreprocessMessage -= OnThreadPreprocessMessage;
			};

			// While in full screen, Enter anywhere on the page leaves full screen and is marked
			// handled, so it does not reach a focused control.
			this.PreviewKeyDown += (s, e) =>
			{
				if (e.Key == Key.Enter)
				{
					if (this.DataContext is VideoPageViewModel vm && vm.IsFullScreen)
					{
						vm.IsFullScreen = false;
						e.Handled = true;
					}
				}
			};
		}
		private void OnThreadPreprocessMessage(ref MSG msg, ref bool handled)
		{
			const int WM_KEYDOWN = 0x0100;
			const int VK_ESCAPE = 0x1B;

			// For WM_KEYDOWN, wParam carries the virtual-key code. Outside full screen, Escape
			// passes through untouched; inside, handled stops further dispatch.
			if (msg.message == WM_KEYDOWN && msg.wParam.ToInt32() == VK_ESCAPE)
			{
				if (this.DataContext is VideoPageViewModel viewModel && viewModel.IsFullScreen)
				{
					viewModel.IsFullScreen = false;
					handled = true; // 他に渡さない
				}
			}
		}

		private void VideoView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				// EnterでvideoViewにフォーカスされると、CtrlButtonにフォーカスされFullscreen実行機能が実行されてしまうため、ここでキャンセル
				if (this.DataContext is VideoPageViewModel viewModel && viewModel.IsFullScreen)
				{
					viewModel.IsFullScreen = false;
					e.Handled = true;
				}
			}
		}

		private void VideoView_DragOver(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.Copy;
			e.Handled = true;
		}

		private void VideoView_Drop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// Only the first dropped file that IsSupportedMedia accepts is played and the rest
				// are ignored; if none qualify, nothing happens.
				string? filePath = ((string[])e.Data.GetData(DataFormats.FileDrop))
							.FirstOrDefault(f => ファイル判別.IsSupportedMedia(f));

				if (filePath != null && this.DataContext is VideoPageViewModel viewModel)
				{
					viewModel.PlayFile(filePath);
				}
			}
		}

		private void Grid_Drop(object sender, DragEventArgs e)
		{
			// ドラッグデータからファイルパスを取得
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string? filePath = ((string[])e.Data.GetData(DataFormats.FileDrop))
							.FirstOrDefault(f => ファイル判別.IsSupportedMedia(f));

				if (filePath != null && this.DataContext is VideoPageViewModel viewModel)
				{
					viewModel.PlayFile(filePath);
				}
			}
		}

		/// <summary>
		/// Only stores the photo; playback happens in the next Loaded handler.
		/// </summary>
		public void PlayWhenReady(TblPhotos photo)
		{
			this.pendingPhoto = photo;
		}


		private void ControlButton_DragOver(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.Copy;
			e.Handled = true;
		}

		private void Grid_DragOver(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.Copy;
			e.Handled = true;
		}

		/// <summary>
		/// The input is treated as milliseconds, so 3723000.0 becomes "01:02:03"; any non-double
		/// gives "00:00:00". Binding is one-way only, because ConvertBack throws.
		/// </summary>
		public class SecondsToTimeStringConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if (value is double seconds)
				{
					// double型 → TimeSpan型 → "hh:mm:ss" 文字列型で返す
					return TimeSpan.FromMilliseconds(seconds).ToString(@"hh\:mm\:ss");
				}
				return "00:00:00";
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// While the flag is set the view model knows the user holds the thumb; on release the
		/// slider value is written to MediaPlayer.Time as milliseconds, so the seek happens once.
		/// </summary>
		private void Slider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (this.DataContext is VideoPageViewModel vm)
			{
				vm.IsDraggingSlider = true;
			}
		}

		private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (this.DataContext is VideoPageViewModel vm)
			{
				vm.IsDraggingSlider = false;
				if (sender is Slider slider)
				{
					vm.MediaPlayer.Time = (long)slider.Value;
				}
			}
		}

		private void StartPosition_Click(object sender, RoutedEventArgs e)
		{
			if (this.DataContext is VideoPageViewModel vm)
			{
				// Loop points are taken from the player's current time, in the same unit as
				// MediaPlayer.Time.
				vm.LoopStartTime = vm.MediaPlayer.Time;
			}
		}

		private void EndPosition_Click(object sender, RoutedEventArgs e)
		{
			if (this.DataContext is VideoPageViewModel vm)
			{
				vm.LoopEndTime = vm.MediaPlayer.Time;
			}
		}

		private void VideoView_KeyDown(object sender, KeyEventArgs e)
		{
			// 何もしない（キーイベント上書き）
		}

		/// <summary>
		/// Every call stops and replaces the previous timer, so each mouse move restarts the
		/// four-second countdown. The tick hides the cursor application-wide and stops the timer,
		/// so it fires once.
		/// </summary>
		private void StartMouseHideTimer()
		{
			mouseHideTimer?.Stop();
			mouseHideTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
			mouseHideTimer.Tick += (_, _) =>
			{
				Mouse.OverrideCursor = Cursors.None;
				mouseHideTimer.Stop();
			};
			mouseHideTimer.Start();
		}

		private void ControlButton_MouseMove(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = Cursors.Arrow;
			StartMouseHideTimer();
		}

		/// <summary>
		/// Restores the arrow and cancels the countdown, so the cursor is not hidden after leaving
		/// the controls.
		/// </summary>
		private void ControlButton_MouseLeave(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = Cursors.Arrow;
			mouseHideTimer?.Stop();
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			var app = (App)Application.Current;
			var path = app.StartupFilePath;
			// A missing StartupTime means starting from 0.
			var time = app.StartupTime ?? 0;

			if (path is null)
			{
				return;
			}
			if (this.DataContext is VideoPageViewModel vm)
			{
				// Builds a minimal TblPhotos for a path given at startup: fixed placeholder
				// colour, order and image, the favorite level read from the database, and the
				// current time as LastPlayedAt.
				TblPhotos tblPhoto = new TblPhotos
				{
					tPath = path,
					tTitle = System.IO.Path.GetFileName(path),
					tRegisterDateTime = "",
					iOrder = 0,
					iColorA = 255,
					iColorR = 0,
					iColorG = 0,
					iColorB = 0,
					Tags = new System.Collections.Generic.List<string>(),
					imgPhoto = new System.Windows.Media.Imaging.BitmapImage(),
					FavoriteLevel = UseDB.GetDBFavoriteLevel(path),
					LastPlayedAt = DateTime.Now,
				};
				// Clearing StartupFilePath afterwards stops a later Loaded from replaying the
				// file; it stays set if DataContext is not a VideoPageViewModel.
				vm.PlayVideo(tblPhoto, time, isResume: true);
				// 初回の再生のみ
				app.StartupFilePath = null;
			}
		}
	}
}
