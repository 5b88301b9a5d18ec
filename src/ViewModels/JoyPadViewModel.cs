/*
 * Polls a DirectInput gamepad or joystick every 50 ms on the UI dispatcher and turns its input
 * into actions on the video page and playlist page view models. Each tick first works out which
 * page the main window's frame shows, then runs a command once for each button press that is new
 * since the last tick. It then maps the stick axes to actions that repeat every tick while the
 * stick is held: seeking and volume on the video page, photo and playlist selection on the
 * playlist page. Button history lives in two arrays that persist between ticks and are sized to
 * the device's button count.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SharpDX;
using SharpDX.DirectInput;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using EvvaRo.Views;

namespace EvvaRo.ViewModels;
public partial class JoyPadViewModel : ObservableObject
{
    /// <summary>
    /// Button states from the previous tick; a button fires only when it is down now and was up
    /// here.
    /// </summary>
    private bool[] _prevButtons;
    /// <summary>
    /// Marks a button whose command ran this tick; it is cleared on the next tick whether the
    /// button is held or released.
    /// </summary>
    private bool[] _handledButtons;


    /// <summary>
    /// Set on every tick from the frame content: 0 for the video page, 1 for the playlist page, -1
    /// for anything else; the button and stick handling below branches on it.
    /// </summary>
    [ObservableProperty]
    private int myPageNumber = -1; // ページ番号
    [ObservableProperty]
    private string statusText = "Ready"; // ステータス表示用のテキスト
    [ObservableProperty]
    private string statusText2 = "Ready"; // ステータス表示用の第二テキスト
    [ObservableProperty]
    private DirectInput myDirectInput = null; // DirectInputオブジェクト
    [ObservableProperty]
    private Joystick myJoystick = null; // ゲームパッドオブジェクト

    /// <summary>
    /// Injected view models that every button and stick action targets.
    /// </summary>
    public VideoPageViewModel VideoPageViewModel { get; }
	public PlaylistsPageViewModel PlaylistsPageViewModel { get; }

	// コンストラクタ
	public JoyPadViewModel(VideoPageViewModel videoPageViewModel, PlaylistsPageViewModel playlistsPageViewModel)
    {
        // Runs before the timer exists, so the device is either open or MyJoystick is null by the
        // first tick.
        InitializeDirectInput();
		this.VideoPageViewModel = videoPageViewModel;
		this.PlaylistsPageViewModel = playlistsPageViewModel;

		// タイマーで定期的に状態を取得（必要に応じて間隔を調整してください）
        DispatcherTimer pollTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(50)
        };
        // DispatcherTimer ticks on the UI thread, so PollGamepad can read MainWindow and change
        // bound view model state directly.
        pollTimer.Tick += (s, e) => PollGamepad();
        pollTimer.Start();
    }

    // DirectInputの初期化（ここでは単純な例）
    private void InitializeDirectInput()
    {
        // DirectInputのインスタンス生成
        MyDirectInput = new DirectInput();

        // ゲームパッド（Gamepad、なければJoystick）のデバイス一覧を取得する
        // ※列挙された最後のデバイスを利用
        var devices = MyDirectInput.GetDevices(DeviceType.Gamepad, DeviceEnumerationFlags.AllDevices);
        // Guid.Empty means no device was found; each loop overwrites it, so the last enumerated
        // device wins.
        var instance = Guid.Empty;
        foreach (var deviceInstance in devices)
        {
            instance = deviceInstance.InstanceGuid;
        }

        // ゲームパッドが無い場合はJoystickを探す
        if (instance == Guid.Empty)
        {
            var devices2 = MyDirectInput.GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AllDevices);
            foreach (var deviceInstance in devices2)
            {
                instance = deviceInstance.InstanceGuid;
            }
        }

        // With no gamepad or joystick, MyJoystick stays null and every poll returns at once.
        if (instance == Guid.Empty)
        {
            return;
        }
        // 選択したデバイスでデバイスオブジェクトを生成
        MyJoystick = new Joystick(MyDirectInput, instance);

        // BufferSizeを大きな値に設定（デバイスの入力バッファが不足すると入力が失われることがある）
        MyJoystick.Properties.BufferSize = 128;

        // 入力の取得を開始（排他権限などは環境に応じて調整してください）
        MyJoystick.Acquire();
        StatusText = "ゲームパッドが接続されました";
    }

    // ゲームパッドの状態を定期的に読み取り、ボタンが押された瞬間のみ処理を行う
    [RelayCommand]
    private void PollGamepad()
    {
        if (MyJoystick is null) return;
        // 現在の入力状態を取得
        JoystickState state;
        // An unplugged device or a lost acquisition throws here; the tick tries to reacquire and
        // skips its input, so a reconnected device can work again on a later tick.
        try
        {
            state = MyJoystick.GetCurrentState();
        }
        catch (SharpDXException)
        {
            // 抜かれた・取得権を失った：取り直しを試み、このTickは何もしない
            try { MyJoystick.Acquire(); } catch (SharpDXException) { }
            return;
        }
        // Without a usable state or any buttons, neither the buttons nor the stick are handled on
        // this tick.
        if (state is null) return;
        bool[] buttons = state.Buttons;
        if (buttons is null || buttons.Length == 0) return;


		// --------------------------------------------------------------------------
		// メインウィンドウを取得し現在の画面がVideoPage or PlaylistPageかを確認する
		// --------------------------------------------------------------------------
		if(Application.Current.MainWindow is MainWindow mainWindow)
		{
			// If the main window is not a MainWindow, MyPageNumber keeps its value from the
			// previous tick.
			if (mainWindow.MainFrame.Content is VideoPlayerPage videoPage) // 動画表示ページ
			{
				MyPageNumber = 0; // 動画表示ページ
			}
			else if(mainWindow.MainFrame.Content is PlaylistsPage playlistsPage) // プレイリストページ
			{
				MyPageNumber = 1; // プレイリストページ
			}
			else
			{
				MyPageNumber = -1; // 未定義
			}
		}
		
        // 前回のボタン状態用配列が初期化されていなければ初期化
        if (_prevButtons is null || _prevButtons.Length != buttons.Length)
        {
            // Sizing both arrays to the reported button count keeps the indexes below in range; a
            // change in count starts them fresh, so a held button fires once more.
            _prevButtons = new bool[buttons.Length];
            _handledButtons = new bool[buttons.Length]; // 各ボタンの処理済み状態を記録する配列
        }

        // 各ボタンについて、前回押されていなかった場合にのみコマンドを実行する
        for (int i = 0; i < buttons.Length; i++)
        {
            // Example for button 1: on the tick it goes down, prev is false, so it fires; on later
            // ticks while held, prev is true, so only the else branch runs; after release it can
            // fire again.
            if (buttons[i]) // ボタンが押されている状態
            {
                if (!_prevButtons[i] && !_handledButtons[i]) // 前回押されていない場合のみ処理する
                {
                    _handledButtons[i] = true; // ボタンが処理済みであることを記録

                    StatusText2 = $"ボタン{i + 1}が押されました";

					// Index i is the button number minus one; the cases are not in numeric order.
					switch(i)
					{
						case 0: // ボタン1
							StatusText2 += " (前の動画再生)";
							this.VideoPageViewModel.PlayPreviousVideoCommand.Execute(null);
							break;
						// Button 2 moves between the two pages: from the playlist page to the
						// video page, and from the video page to "Playlists".
						case 1: // ボタン2
							// プレイリストページ
							if (MyPageNumber == 1)
							{
								((MainViewModel)Application.Current.MainWindow.DataContext).DisplayVideoPageCommand.Execute(null);
							}
							// 動画表示ページ
							else if(MyPageNumber == 0)
							{
								this.VideoPageViewModel.NavigateCommand.Execute("Playlists");
							}
							break;

						//----------------------------------
						// Photo Player
						//----------------------------------
						case 2: // ボタン3
							// 動画再生時
							if (MyPageNumber == 0)
							{
								StatusText2 += " (再生/一時停止)";
								this.VideoPageViewModel.PlayPauseVideoCommand.Execute(null);
							}

							// プレイリストページ
							else if (MyPageNumber == 1)
							{
								StatusText2 += " (再生)";
								// 再生写真が選択されているか確認
								if (this.PlaylistsPageViewModel.TblPhotosViewModel.SelectedPhotos.Count == 0)
								{
									StatusText2 += " (写真が選択されていません)";
									// This break leaves the switch, so no photo is started.
									break; // 再生写真がない場合は何もしない
								}
								// 再生写真を1枚取得
								var selectedPhoto = this.PlaylistsPageViewModel.TblPhotosViewModel.SelectedPhotos[0]; // 選択された写真を取得
								// 再生写真を開始
								this.PlaylistsPageViewModel.TblPhotosViewModel.ItemDoubleClickedCommand.Execute(selectedPhoto);
							}
							break;

						case 3: // ボタン4
							StatusText2 += " (次の動画再生)";
							this.VideoPageViewModel.PlayNextVideoCommand.Execute(null);
							break;
						case 4: // ボタン5
							// 動画再生時
							if (MyPageNumber == 0)
							{
								// On the video page, button 5 turns series play on and button 7
								// turns it off.
								this.VideoPageViewModel.IsSeriesPlay = true; // シリーズ再生を開始
							}
							else if (MyPageNumber == 1) // プレイリストページ
							{
								StatusText2 += " (テーマ選択 上)";
								if (this.PlaylistsPageViewModel.TblThemeViewModel.SelectedTheme == null)
								{
									// With no themes at all the selection stays empty.
									this.PlaylistsPageViewModel.TblThemeViewModel.SelectedTheme = this.PlaylistsPageViewModel.TblThemeViewModel.Themes.FirstOrDefault(); // 何も選択されていなければ先頭のテーマを選択
									break;
								}
								// 選択されているテーマのインデックスを取得して上移動
								int selectedIndex = this.PlaylistsPageViewModel.TblThemeViewModel.Themes.IndexOf(this.PlaylistsPageViewModel.TblThemeViewModel.SelectedTheme);
								// At index 0 the selection stays put; it does not wrap to the end.
								if (selectedIndex > 0)
								{
									this.PlaylistsPageViewModel.TblThemeViewModel.SelectedTheme = this.PlaylistsPageViewModel.TblThemeViewModel.Themes[selectedIndex - 1];
								}
							}
							break;
						case 6: // ボタン7
							// 動画再生時
							if (MyPageNumber == 0)
							{
								this.VideoPageViewModel.IsSeriesPlay = false; // シリーズ再生を停止
							}
							// プレイリストページ
							else if(MyPageNumber == 1) // テーマ選択 下
							{
								StatusText2 += " (テーマ選択 下)";
								if (this.PlaylistsPageViewModel.TblThemeViewModel.SelectedTheme == null)
								{
									this.PlaylistsPageViewModel.TblThemeViewModel.SelectedTheme = this.PlaylistsPageViewModel.TblThemeViewModel.Themes.FirstOrDefault(); // 何も選択されていなければ先頭のテーマを選択
									break;
								}
								// 選択されているテーマのインデックスを取得して下移動
								int selectedIndex = this.PlaylistsPageViewModel.TblThemeViewModel.Themes.IndexOf(this.PlaylistsPageViewModel.TblThemeViewModel.SelectedTheme);
								// At the last theme the selection stays put; a selection not found
								// in Themes gives -1, which moves it to the first theme.
								if (selectedIndex < this.PlaylistsPageViewModel.TblThemeViewModel.Themes.Count - 1)
								{
									this.PlaylistsPageViewModel.TblThemeViewModel.SelectedTheme = this.PlaylistsPageViewModel.TblThemeViewModel.Themes[selectedIndex + 1];
								}
							}
							break;
						case 5: // ボタン6
							// 動画再生時
							if (MyPageNumber == 0)
							{
								StatusText2 += " (全画面表示切替)";
								this.VideoPageViewModel.IsFullScreen = true; // 全画面表示を開始
							}
							break;
						case 7: // ボタン8
							// 動画再生時
							if (MyPageNumber == 0)
							{
								StatusText2 += " (全画面表示解除)";
								this.VideoPageViewModel.IsFullScreen = false; // 全画面表示を終了
							}
							break;
						// Button 9 and above only report that they have no action.
						default:
							StatusText2 += " (未割り当て)";
							break;
					}
                }
                else
                {
                    // 押し続けている間は処理済みフラグをリセットする
                    _handledButtons[i] = false;
                }
            }
            else
            {
                // 離されたら処理済みフラグをリセットする（次の押下で再び処理する）
                _handledButtons[i] = false;
            }
        }
        // 現在のボタン状態を次回の比較用に保存
        Array.Copy(buttons, _prevButtons, buttons.Length);


        // ------------------------------------------------
        // 連続入力のためのアクション判定（長押し連射対応）
        // ------------------------------------------------

        // 動画再生ページではスティック入力で再生操作を実行
        if (MyPageNumber == 0)
        {
			// The first POV hat reports hundredths of a degree, with -1 when it is centred.
			if (state.PointOfViewControllers.Length != 0)
			{
				int pov = state.PointOfViewControllers[0];
                // 全周（360度＝36,000）を45度ごとに8分割する
                int direction = pov / 4500 * 45; // 角度（度）
				// Integer division snaps to 45-degree steps: 13500 gives 3 * 45 = 135, and -1
				// gives 0.
				if(pov != -1)
				{
					StatusText = $"POV: {pov}";
				}
                // 方向コードで分岐
                switch (direction)
                {
                    // With only a default case, every direction just shows its angle; the stick
                    // position text below then replaces it.
                    default:
					StatusText = $" POV 角度: {direction}";
                        break;
                }
            }
			
			// 正規化した値を-1～+1の範囲に変換（中央が0.0付近になる）
			double x = ((state.X / 65535.0)-0.5)*2;
			// デッドゾーンの閾値（この値以下の入力は無入力とみなす）
			const double deadZone = 0.2;
			// Taking the raw axis range as 0 to 65535, x = 2 * v / 65535 - 1, so v = 0 gives -1, v
			// = 65535 gives +1, and values from about 26214 to 39321 count as centred.
			if (Math.Abs(x) < deadZone)
			{
				x = 0.0;
			}
			StatusText = $" 位置: {x:F2}";

			// Nothing limits the repeat rate apart from the 50 ms timer, so a held stick seeks on
			// every tick.
			if (x < 0.0)
			{
				// 左入力時の処理
				VideoPageViewModel.Rewind();
			}
			else if (x > 0.0)
			{
				// 右入力時の処理
				VideoPageViewModel.FastForward();
			}

			// 正規化した値を-1～+1の範囲に変換（中央が0.0付近になる）
			double y = ((state.Y / 65535.0) - 0.5) * 2;
			// デッドゾーンの閾値（この値以下の入力は無入力とみなす）
			if (Math.Abs(y) < deadZone)
			{
				y = 0.0;
			}
			StatusText += $" ボリューム: {y:F2}";

			// A smaller raw Y gives a negative y, and that raises the volume.
			if (y < 0.0)
			{
				// 上入力時の処理
				VideoPageViewModel.VolumeUpCommand.Execute(null);
			}
			else if (y > 0.0)
			{
				// 下入力時の処理
				VideoPageViewModel.VolumeDownCommand.Execute(null);
			}

		}
		//　プレイリストページではスティック入力で写真とプレイリストを選択
		else if (MyPageNumber == 1)
		{
			// 正規化した値を-1～+1の範囲に変換（中央が0.0付近になる）
			double x = ((state.X / 65535.0) - 0.5) * 2;
			// デッドゾーンの閾値（この値以下の入力は無入力とみなす）
			const double deadZone = 0.2;
			if (Math.Abs(x) < deadZone)
			{
				x = 0.0;
			}
			StatusText = $" 位置: {x:F2}";
			if (x < 0.0)
			{
				// 左入力時の処理
				PlaylistsPageViewModel.TblPhotosViewModel.SelectPreviousPhotoCommand.Execute(null);
			}
			else if (x > 0.0)
			{
				// 右入力時の処理
				PlaylistsPageViewModel.TblPhotosViewModel.SelectNextPhotoCommand.Execute(null);
			}


			// 正規化した値を-1～+1の範囲に変換（中央が0.0付近になる）
			double y = ((state.Y / 65535.0) - 0.5) * 2;
			// デッドゾーンの閾値（この値以下の入力は無入力とみなす）
			if (Math.Abs(y) < deadZone)
			{
				y = 0.0;
			}
			StatusText += $" ボリューム: {y:F2}";

			// With no playlists, the vertical axis does nothing, though the horizontal photo
			// selection above has already run.
			if (PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists.Count == 0)
			{
				return;
			}
			// Read once before any selection change on this tick, so the up and down branches
			// below work from the old position.
			int selectedIndex = PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists.IndexOf(PlaylistsPageViewModel.TblPlaylistsViewModel.SelectedPlaylists);
			if (y < 0.0)
			{
				// 上入力時の処理
				if(PlaylistsPageViewModel.TblPlaylistsViewModel.SelectedPlaylists == null
					&& PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists.Count > 0) // 何も選択されていなければ末尾のプレイリストを選択
				{
					// Up with nothing selected jumps to the last playlist and ends the tick.
					PlaylistsPageViewModel.TblPlaylistsViewModel.SelectedPlaylists = PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists[PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists.Count - 1];
					return;
				}
				if(selectedIndex > 0)
				{
					PlaylistsPageViewModel.TblPlaylistsViewModel.SelectedPlaylists = PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists[selectedIndex - 1];
				}
			}
			else if (y > 0.0)
			{
				// 下入力時の処理
				if(PlaylistsPageViewModel.TblPlaylistsViewModel.SelectedPlaylists == null
					&& PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists.Count > 0) // 何も選択されていなければ先頭のプレイリストを選択
				{
					PlaylistsPageViewModel.TblPlaylistsViewModel.SelectedPlaylists = PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists[0];
				}
				// Down with nothing selected first picks index 0; the stale index then also moves
				// to selectedIndex + 1, so the result depends on what IndexOf returned for the
				// empty selection.
				if(selectedIndex < PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists.Count - 1)
				{
					PlaylistsPageViewModel.TblPlaylistsViewModel.SelectedPlaylists = PlaylistsPageViewModel.TblPlaylistsViewModel.Playlists[selectedIndex + 1];
				}
				
			}
		}
    }
    // ズーム倍率を表示します
    private void ApplySum(double zoom)
    {
		// Shows the zoom factor with two decimals and replaces any other status text.
		StatusText = $"ズーム倍率: {zoom:F2}";
    }
}
