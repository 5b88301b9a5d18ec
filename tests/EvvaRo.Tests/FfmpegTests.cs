using System.Diagnostics;
using System.Globalization;
using EvvaRo.Helper;
using EvvaRo.Utilities;
using Xunit;

namespace EvvaRo.Tests;

/// <summary>
/// A working folder with a 12 s clip made by Debian's ffmpeg and a 10 s one with no H.264 headers,
/// whose every slice makes ffprobe write an error line; and, beside the program and not in the
/// working folder, files named DLLs\ffmpeg.exe and DLLs\ffprobe.exe (one name with a backslash, as
/// the code writes it) that link to the real tools.
/// </summary>
public sealed class FfmpegFolder
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("evvaro-ffmpeg").FullName;

    public string Clip => Path.Combine(Folder, "clip.mp4");

    public string Damaged => Path.Combine(Folder, "damaged.ts");

    public FfmpegFolder()
    {
        foreach (var tool in new[] { "ffmpeg", "ffprobe" })
        {
            var target = Environment.GetEnvironmentVariable("PATH")!.Split(':')
                .Select(dir => Path.Combine(dir, tool)).First(File.Exists);
            var link = Path.Combine(AppContext.BaseDirectory, $"DLLs\\{tool}.exe");
            File.Delete(link);
            File.CreateSymbolicLink(link, target);
        }
        using var process = Process.Start("ffmpeg",
            ["-v", "error", "-f", "lavfi", "-i", "testsrc=duration=12:size=160x120:rate=10", "-pix_fmt", "yuv420p", Clip]);
        process.WaitForExit();
        using var damaged = Process.Start("ffmpeg",
            ["-v", "error", "-f", "lavfi", "-i", "testsrc=duration=10:size=640x480:rate=25", "-c:v", "libx264",
             "-x264-params", "slices=30", "-bsf:v", "filter_units=remove_types=7|8", Damaged]);
        damaged.WaitForExit();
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
        // 小数点がカンマの地域でも ffprobe の "12.000000" を読む
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");

        var duration = VideoInfoHelper.GetVideoDuration(tools.Clip);

        Assert.NotNull(duration);
        Assert.InRange(duration.Value.TotalSeconds, 11.5, 12.5);
        Assert.Null(VideoInfoHelper.GetVideoDuration(Path.Combine(tools.Folder, "missing.mp4")));

        // Hundreds of kilobytes of error lines must not stop ffprobe.
        var damaged = Task.Run(() => VideoInfoHelper.GetVideoDuration(tools.Damaged));
        Assert.True(damaged.Wait(TimeSpan.FromSeconds(60)));
        Assert.InRange(damaged.Result!.Value.TotalSeconds, 9.5, 10.5);
    }
}
