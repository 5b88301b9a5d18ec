/*
 * Runs UseDB against an empty store in each test: the constructor points XDG_CONFIG_HOME at a new
 * temporary folder and creates the tables. The tests cover theme seeding, listing and changing
 * playlists, pasting copies, writing themes and keeping star levels per path. Parallel runs are
 * off because the environment variable is shared by the whole process.
 */
using System.Collections.ObjectModel;
using EvvaRo.Models;
using EvvaRo.Repositories;
using EvvaRo.ViewModels;
using Xunit;

// Each test points ApplicationData (XDG_CONFIG_HOME) and the working folder at a place of its own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvvaRo.Tests;

public class UseDBTests
{
    public UseDBTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("evvaro").FullName);
        // App.OnStartup がする通り
        UseDB.全テーブルの作成();
    }

    [Fact]
    public void StartupSeedsTheTwentyThemesOnce()
    {
        // A second call must not seed again, so the count stays at 20.
        UseDB.全テーブルの作成();

        var themes = UseDB.ThemesReadFromDB();
        Assert.Equal(20, themes.Count);
        Assert.Equal((0, "動画"), (themes[0].iTheme, themes[0].tThemeTitle));
        Assert.Equal((19, "その他の動画"), (themes[19].iTheme, themes[19].tThemeTitle));
    }

    [Fact]
    public void PlaylistsAreListedByThemeAndTitle_RenamedCutAndDeleted()
    {
        UseDB.InsertPlaylist(new TblPlaylists { tRegisterDateTime = "2026-01-01 00:00:01", iTheme = 3, tPlaylistTitle = "b" });
        UseDB.InsertPlaylist(new TblPlaylists { tRegisterDateTime = "2026-01-01 00:00:02", iTheme = 3, tPlaylistTitle = "a" });
        UseDB.InsertPlaylist(new TblPlaylists { tRegisterDateTime = "2026-01-01 00:00:03", iTheme = 4, tPlaylistTitle = "c" });
        // "b" was inserted first, but "a" is listed first, and theme 4's playlist is left out.
        Assert.Equal(["a", "b"], UseDB.PlaylistsReadFromDB(3).Select(p => p.tPlaylistTitle));

        UseDB.UpdatePlaylistTitle("2026-01-01 00:00:01", "z");
        // After renaming, "z" sorts after "a".
        Assert.Equal(["a", "z"], UseDB.PlaylistsReadFromDB(3).Select(p => p.tPlaylistTitle));

        UseDB.CutPlaylist("2026-01-01 00:00:02");
        Assert.Equal(["z"], UseDB.PlaylistsReadFromDB(3).Select(p => p.tPlaylistTitle));
        UseDB.DeletePlaylist("2026-01-01 00:00:01");
        Assert.Empty(UseDB.PlaylistsReadFromDB(3));
        // Cutting and deleting in theme 3 leave theme 4's playlist in place.
        Assert.Single(UseDB.PlaylistsReadFromDB(4));
    }

    [Fact]
    public void PastingTheCopiedPlaylistTwiceMakesTwoNewPlaylists()
    {
        UseDB.InsertPlaylist(new TblPlaylists { tRegisterDateTime = "2026-01-01 00:00:01", iTheme = 0, tPlaylistTitle = "a" });
        var playlists = new TblPlaylistsViewModel(new TblPlaylistsModel());
        playlists.SelectedPlaylists = playlists.Playlists.Single();
        playlists.RightCopySelectedPlaylistsCommand.Execute(null);

        playlists.RightPasteSelectedPlaylistsCommand.Execute(null);
        var first = playlists.SelectedPlaylists;
        var firstKey = first.tRegisterDateTime;
        // Without the pause, both pastes could get the same key and the count would be 2, not 3.
        Thread.Sleep(2); // キーはミリ秒まで
        playlists.RightPasteSelectedPlaylistsCommand.Execute(null);

        // The first pasted object keeps its key, and the second paste selects a new object. The
        // three keys are the original and the two pastes.
        Assert.Equal(firstKey, first.tRegisterDateTime);
        Assert.NotSame(first, playlists.SelectedPlaylists);
        Assert.Equal(3, UseDB.PlaylistsReadFromDB(0).Select(p => p.tRegisterDateTime).Distinct().Count());
    }

    [Fact]
    public void ThemesWriteRenamesOneAndAddsOne()
    {
        UseDB.ThemesWriteToDB(new ObservableCollection<TblTheme>
        {
            new() { iTheme = 0, tThemeTitle = "映画" },
            new() { iTheme = 20, tThemeTitle = "旅行動画" }
        });

        var themes = UseDB.ThemesReadFromDB();
        // Twenty seeded themes, with one renamed in place and one added, make 21, so themes left
        // out of the written list are kept.
        Assert.Equal(21, themes.Count);
        Assert.Equal("映画", themes.Single(t => t.iTheme == 0).tThemeTitle);
        Assert.Equal("旅行動画", themes.Single(t => t.iTheme == 20).tThemeTitle);
    }

    [Fact]
    public void FavoriteLevelIsKeptOncePerCleanedPath()
    {
        // A path that was never set reads as 0.
        Assert.Equal(0, UseDB.GetDBFavoriteLevel("/movies/never.mp4"));

        UseDB.SetDBFavoriteLevel("/movies/a.mp4", 3);
        Assert.Equal(3, UseDB.GetDBFavoriteLevel("/movies/a.mp4"));
        // Setting the level again replaces it: the read gives 5, not 3.
        UseDB.SetDBFavoriteLevel("/movies/a.mp4", 5);
        Assert.Equal(5, UseDB.GetDBFavoriteLevel("/movies/a.mp4"));

        // 引用符は _ に、絵文字は消してからキーにする
        UseDB.SetDBFavoriteLevel("/movies/it's😀.mp4", 2);
        Assert.Equal(2, UseDB.GetDBFavoriteLevel("/movies/it_s.mp4"));
    }
}
