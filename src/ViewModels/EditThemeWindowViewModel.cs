/*
 * Loads themes from UseDB into an observable list when constructed, and exposes commands that
 * write the whole list back, delete one theme or run a recovery. Delete and recovery reload the
 * list afterwards. Choosing a non-null theme sends it through WeakReferenceMessenger as a
 * ValueChangedMessage, so other listeners can react to the selection.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Collections.ObjectModel;
using EvvaRo.Models;
using EvvaRo.Repositories;

namespace EvvaRo.ViewModels
{
	public partial class EditThemeWindowViewModel : ObservableObject
	{
		[ObservableProperty]
		private TblTheme selectedTheme;

		[ObservableProperty]
		private ObservableCollection<TblTheme> themes = new();

		public EditThemeWindowViewModel()
		{
			this.DisplayThemes();
		}

		partial void OnSelectedThemeChanged(TblTheme? value)
		{
			if (value != null)
			{
				this.SelectedTheme = value;
				this.OnPropertyChanged(nameof(this.SelectedTheme));
				WeakReferenceMessenger.Default.Send(new ValueChangedMessage<TblTheme>(this.SelectedTheme));
			}
		}

		[RelayCommand]
		private void DisplayThemes()
		{
			// Null entries from the read are skipped, and Themes is cleared and refilled in place,
			// so bindings keep the same collection instance.
			ObservableCollection<TblTheme> TempTheme = UseDB.ThemesReadFromDB();
			this.Themes.Clear();
			foreach (TblTheme theme in TempTheme)
			{
				if (theme != null)
				{
					this.Themes.Add(theme);
				}
			}
		}

		[RelayCommand]
		private void AlterThemes()
		{
			UseDB.ThemesWriteToDB(this.Themes);
		}

		[RelayCommand]
		private void DeleteTheme(TblTheme theme)
		{
			UseDB.DeleteThemeFromDB(theme);
			this.DisplayThemes();
		}

		[RelayCommand]
		private void RecoveryTheme()
		{
			UseDB.RecoverThemeDB();
			this.DisplayThemes();
		}
	}
}
