/*
 * Holds a model-backed list of themes and tracks the selected one, moving the selection to the
 * first theme whenever the list is replaced. A replacement list can arrive through the default
 * weak messenger, and each non-null selection is sent back out as a message.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Collections.ObjectModel;
using System.Linq;
using EvvaRo.Models;

namespace EvvaRo.ViewModels;

public partial class TblThemeViewModel : ObservableObject
{
    [ObservableProperty]
    private TblThemeModel model = new();

    [ObservableProperty]
    private TblTheme selectedTheme = new();

    public TblThemeViewModel(TblThemeModel model)
    {
        Model = model;
        // This must follow the Model assignment because Themes reads Model.Themes; an empty list
        // keeps the default new selection.
        if (Themes.Any()) SelectedTheme = Model.Themes[0];

        WeakReferenceMessenger.Default.Register<ValueChangedMessage<ObservableCollection<TblTheme>>>(this, (r, m) =>
        {
            // Going through the Themes setter also resets the selection.
            Themes = m.Value;
        });
    }
    public ObservableCollection<TblTheme> Themes { 
        get => Model.Themes;
        set
        {
            Model.Themes = value;
            OnPropertyChanged(nameof(Themes));
            if (Themes.Any()) SelectedTheme = Model.Themes[0];
        }
    }

    public void AddTheme(TblTheme theme)
    {
        Model.Themes.Add(theme);
        OnPropertyChanged(nameof(Themes));
    }

    public void RemoveTheme(TblTheme theme)
    {
        Model.Themes.Remove(theme);
        OnPropertyChanged(nameof(Themes));
    }

    partial void OnSelectedThemeChanged(TblTheme value)
    {
        if (value != null)
        {
            selectedTheme = value;
            // Null selections are never broadcast.
            WeakReferenceMessenger.Default.Send(new ValueChangedMessage<TblTheme>(value));
        }
    }
}
