/*
 * Code-behind for the playlist list. It turns each folder dropped on it into a playlist through
 * the TblPlaylistsViewModel in DataContext. It also keeps the selected item scrolled into view and
 * lets callers clear the selection.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using EvvaRo.Models;
using EvvaRo.ViewModels;

namespace EvvaRo.Views
{
    public partial class TblPlaylistsView : UserControl
    {
        public TblPlaylistsView()
        {
            InitializeComponent();
        }
        public void ClearSelection()
        {
            // Setting null can raise SelectionChanged, whose null check then skips scrolling.
            PlaylistsListView.SelectedItem = null;
        }

        private void PlaylistsListView_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop)
                        ? DragDropEffects.Copy
                        : DragDropEffects.None;
            // Handled in both cases so the copy or none effect chosen here stands.
            e.Handled = true;
        }

        private async void PlaylistsListView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // ドロップされたアイテムのパスを取得
                string[] droppedItems = (string[])e.Data.GetData(DataFormats.FileDrop);

                // 現在のViewModelを取得（ListView全体に登録しているので DataContext から取れる）
                if (this.DataContext is TblPlaylistsViewModel vm)
                {
                    // 共通サービスを使ってプレイリスト化を実行
                    // 複数のフォルダが同時にドロップされた場合も考慮してループ（念のため）
                    foreach (var path in droppedItems)
                    {
                        // フォルダであることを確認
                        if (Directory.Exists(path))
                        {
                            // Folders are converted one at a time in drop order because each call
                            // is awaited before the next; plain files fail Directory.Exists and
                            // are skipped.
                            await vm.CreatePlaylistFromFolder(path);
                        }
                    }
                }
            }
        }

        // 選択が変更されたとき（上下キー移動含む）はスクロールして表示
        private void PlaylistsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PlaylistsListView.SelectedItem != null)
            {
                PlaylistsListView.ScrollIntoView(PlaylistsListView.SelectedItem);
            }
        }
    }
}
