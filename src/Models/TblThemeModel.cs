/*
 * Fills its theme list once, at construction, from UseDB.ThemesReadFromDB. The generator turns the
 * selectedTheme field into an observable SelectedTheme property.
 */
using System.Collections.ObjectModel;
using EvvaRo.Repositories;

namespace EvvaRo.Models;

public partial class TblThemeModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    // データソース
    public ObservableCollection<TblTheme> Themes { get; set; } = new();

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    public TblTheme selectedTheme;

    public TblThemeModel()
    {
        Themes = UseDB.ThemesReadFromDB();
    }
}
