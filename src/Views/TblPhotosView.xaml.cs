/*
 * Code-behind for the photo list that bridges UI events to view models. Selection changes are
 * pushed to a MainViewModel held in Tag. File drops and double-clicks go to the TblPhotosViewModel
 * set as DataContext. If either is absent, that step is silently skipped.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvvaRo.Models;
using EvvaRo.ViewModels; // MainViewModelを参照するために追加

namespace EvvaRo.Views
{
    public partial class TblPhotosView : UserControl
    {
        public TblPhotosView()
        {
            InitializeComponent();
        }

        private void PhotosListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Snapshots the selection once so the shared list and both view models receive the
            // same items.
            var selectedItems = PhotosListView.SelectedItems.Cast<TblPhotos>().ToList();

            //  ここではMainViewModelに対して直接アクセスして実行する処理
            var mainVM = this.Tag as MainViewModel;
            if (mainVM != null)
            {
                // MainViewModelが持っている、共有された選択リストを更新する
                mainVM.ExternalSelectedPhotos.Clear();
                // Clearing and refilling keeps the same ExternalSelectedPhotos instance, so
                // holders of that collection see the new selection.
                foreach (var item in selectedItems)
                {
                    mainVM.ExternalSelectedPhotos.Add(item);
                }
                mainVM.PlaylistsPageViewModel.SelectedPhotos = [.. selectedItems];
                mainVM.TblPhotosViewModel.SelectedPhotos = [.. selectedItems];
            }
            if (PhotosListView.SelectedItem != null)
            {
                // SelectedItem is the first selected item, so that one is scrolled into view.
                PhotosListView.ScrollIntoView(PhotosListView.SelectedItem);
            }
        }
        private void PhotosListView_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy; // コピー操作を許可
                // Both branches mark the event handled, so the effect set here is the one shown.
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None; // それ以外は禁止
                e.Handled = true;
            }
        }

        private async void PhotosListView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] droppedItems = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (this.DataContext is TblPhotosViewModel vm)
                {
                    // Dropped paths, files or folders alike, are passed on unfiltered.
                    await vm.AddPhotosFromDroppedPaths(droppedItems);
                }
            }
        }
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts on the current SelectedItem rather than the item that raised the event, and
            // does nothing when no photo is selected.
            if (PhotosListView.SelectedItem is TblPhotos selectedPhoto)
            {
                // 既存のViewModelのダブルクリック用コマンドを呼び出す
                if (this.DataContext is TblPhotosViewModel viewModel)
                {
                    viewModel.ItemDoubleClickedCommand.Execute(selectedPhoto);
                }
            }
        }
    }
}
