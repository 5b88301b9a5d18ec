/*
 * Checks two extension tests. ファイル判別.IsSupportedMedia must accept picture, video and music names
 * in any letter case and reject text or extensionless names. FileType.GetFileType must name a
 * kind.
 */
using EvvaRo.Models;
using Xunit;

namespace EvvaRo.Tests;

public class MediaFileTests
{
    [Fact]
    public void DroppedNamesThatAreSupportedMedia()
    {
        Assert.True(ファイル判別.IsSupportedMedia("/photos/a.png"));
        Assert.True(ファイル判別.IsSupportedMedia("/movies/a.mkv"));
        Assert.True(ファイル判別.IsSupportedMedia("/music/a.mp3"));
        Assert.True(ファイル判別.IsSupportedMedia("/movies/A.MP4"));
        Assert.False(ファイル判別.IsSupportedMedia("/notes/README"));
        Assert.False(ファイル判別.IsSupportedMedia("/notes/a.txt"));
    }

    [Fact]
    public void ThumbnailKindIsTheFirstListThatMatches()
    {
        var fileType = new FileType();
        // a.flac is expected as MovieFile, so the first list that contains an extension decides.
        Assert.Equal("MovieFile", fileType.GetFileType("a.flac"));
        Assert.Equal("MusicFile", fileType.GetFileType("a.mp3"));
        Assert.Equal("PictureFile", fileType.GetFileType("a.JPG"));
        Assert.Equal("UnKnownFile", fileType.GetFileType("README"));
    }
}
