/*
 * Describes one media entry by path, title, order, ARGB color and play history, plus observable
 * favorite state. Setting FavoriteLevel regenerates the star text and briefly raises an animation
 * flag. Identity is the path alone.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace EvvaRo.Models;

public partial class TblPhotos : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    public DateTime? LastPlayedAt { get; set; }
    public int PlayCount { get; set; }

    public int ID { get; set; }
    public string tRegisterDateTime { get; set; } = string.Empty;
    public string tPath { get; set; } = string.Empty;
    public string tTitle { get; set; } = string.Empty;
    public int iOrder { get; set; }
    public int iColorA { get; set; }
    public int iColorR { get; set; }
    public int iColorG { get; set; }
    public int iColorB { get; set; }
    public BitmapImage imgPhoto { get; set; } = new();

    // 星表示用
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string favoriteStars = string.Empty;

    // お気に入りレベル(フィールド経由で自動生成ロジックを挿入)
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private int favoriteLevel;

    partial void OnFavoriteLevelChanged(int value)
    {
        // Builds one ★ per level, e.g. 3 gives "★★★" and 0 gives an empty string; a negative level
        // makes the string constructor throw.
        FavoriteStars = new string('★', value);
        AnimateFavorite = true;
        // The reset is scheduled on the caller's synchronization context, so the level must be set
        // from a thread that has one, such as the UI thread. After about 300 ms the flag returns
        // to false.
        Task.Delay(300).ContinueWith(_ => AnimateFavorite = false, TaskScheduler.FromCurrentSynchronizationContext());
    }

    // 行アニメーション状態（一時的なビジュアルフラグ）
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private bool animateFavorite;

    public List<string> Tags { get; set; } = new();

    /// <summary>
    /// Two photos with the same tPath are equal whatever their other fields; GetHashCode uses the
    /// same key, so tPath must not change while the item sits in a hash-based set.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is TblPhotos other && tPath == other.tPath;
    }

    public override int GetHashCode() => tPath?.GetHashCode() ?? 0;
}
