using System.Diagnostics;
using EvvaRo.Helper;
using EvvaRo.Utilities;
using Xunit;

namespace EvvaRo.Tests;

/// <summary>
/// A working folder with a 12 s clip made by Debian's ffmpeg, and files named DLLs\ffmpeg.exe and
/// DLLs\ffprobe.exe (one name with a backslash, as the code writes it) that link to the real tools.
/// </summary>
public sealed class FfmpegFolder
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("evvaro-ffmpeg").FullName;

    public string Clip => Path.Combine(Folder, "clip.mp4");

    public FfmpegFolder()
    {
        foreach (var tool in new[] { "ffmpeg", "ffprobe" })
        {
            var target = Environment.GetEnvironmentVariable("PATH")!.Split(':')
                .Select(dir => Path.Combine(dir, tool)).First(File.Exists);
            File.CreateSymbolicLink(Path.Combine(Folder, $"DLLs\\{tool}.exe"), target);
        }
        using var process = Process.Start("ffmpeg",
            ["-v", "error", "-f", "lavfi", "-i", "testsrc=duration=12:size=160x120:rate=10", "-pix_fmt", "yuv420p", Clip]);
        process.WaitForExit();
    }
}

public class FfmpegTests : IClassFixture<FfmpegFolder>
{
    private readonly FfmpegFolder tools;

    public FfmpegTests(FfmpegFolder tools)
    {
        this.tools = tools;
        Directory.SetCurrentDirectory(tools.Folder);
    }

    [Fact]
    public void MovieThumbnailIsWritten()
    {
        var jpg = Path.Combine(tools.Folder, "thumbnail.jpg");

        new ImageExtractor().ExtractImageToLocalStorage(tools.Clip, jpg);

        Assert.True(new FileInfo(jpg).Length > 0);
    }

    [Fact]
    public void VideoDurationComesFromFfprobe()
    {
        var duration = VideoInfoHelper.GetVideoDuration(tools.Clip);

        Assert.NotNull(duration);
        Assert.InRange(duration.Value.TotalSeconds, 11.5, 12.5);
        Assert.Null(VideoInfoHelper.GetVideoDuration(Path.Combine(tools.Folder, "missing.mp4")));
    }
}
