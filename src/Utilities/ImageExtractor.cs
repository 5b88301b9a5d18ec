using Shell32;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using EvvaRo.Models;
using FileInfo = System.IO.FileInfo;

namespace EvvaRo.Utilities;

/// <summary>
/// Thin wrapper around the bundled ffmpeg and ffprobe executables in the DLLs folder next to the
/// executable, plus a Shell lookup for running time.
/// </summary>
public class ImageExtractor {
    /// <summary>
    ///     画像ファイルを作成する
    /// </summary>
    /// <param name="InputMoviePath">動画ファイルの名前</param>
    /// <param name="OutputPicturePath">切り出した画像ファイルの名前</param>
    public void ExtractImageToLocalStorage(string InputMoviePath, string OutputPicturePath) {
        // Always grabs the frame 10 seconds in; a video shorter than that yields no image, and
        // nothing here reports it.
        ExtractImage2LocalStorage(InputMoviePath, OutputPicturePath, TimeSpan.FromSeconds(10));
    }

    /// <summary>
    ///     画像ファイルを作成する
    /// </summary>
    /// <param name="inputMoviePath">動画ファイルの名前</param>
    /// <param name="outputImagePath">切り出した画像ファイルの名前</param>
    /// <param name="extractTime">切り出す動画の再生位置</param>
    public void ExtractImage2LocalStorage(string inputMoviePath, string outputImagePath, TimeSpan extractTime) {
        using var process = new Process();
        // ArgumentList quotes each entry separately, so paths with spaces or Japanese characters
        // need no manual escaping.
        process.StartInfo = new ProcessStartInfo {
            FileName = FfmpegPath,
            ArgumentList = { "-y", "-ss", $"{extractTime.TotalSeconds}", "-i", inputMoviePath, "-vframes", "1", "-f", "image2", outputImagePath },
            CreateNoWindow = true,
            UseShellExecute = false
        };
        process.Start();
        // Blocks until ffmpeg exits; the exit code is not checked, so a failed extraction only
        // shows as a missing or stale output file.
        process.WaitForExit();
    }

    /// <summary>
    /// Resolved against the executable's folder, so it does not depend on the working directory.
    /// </summary>
    private static readonly string FfmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DLLs\ffmpeg.exe");

    public Image? ExtractImageByPipe(string inputMoviePath, TimeSpan extractTime) {
        using var process = new Process();
        process.StartInfo = new ProcessStartInfo {
            FileName = FfmpegPath,
            ArgumentList = { "-ss", $"{extractTime.TotalSeconds}", "-i", inputMoviePath, "-vframes", "1", "-f", "image2", "pipe:1" },
            CreateNoWindow = true,
            UseShellExecute = false,
            RedirectStandardOutput = true
        };
        try {
            process.Start();
            // The stream must be read before WaitForExit; waiting first could deadlock once the
            // pipe buffer fills.
            var image = Image.FromStream(process.StandardOutput.BaseStream);
            process.WaitForExit();

            return image;
        } catch {
            // Any start, decode or format failure returns null, so callers must handle a missing
            // image.
            return null;
        }
    }

    /// <summary>
    ///     このメソッドで取得できる時間は、ファイルのプロパティの一番目「再生時間」と同じです
    /// </summary>
    [STAThread]
    public TimeSpan GetMovieDuration(string inputMoviePath) {
        try {
            var fullName = new FileInfo(inputMoviePath).FullName;
            //Shell.Applicationオブジェクトを作成します
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));
            //shellのNameSpaceメソッドへ、取り出したディレクトリパスを与えます
            Folder directory = shell.NameSpace(Path.GetDirectoryName(fullName));
            //dirからファイル名を与え、渡したファイルのFolderItemを取得します
            var folderItem = directory.ParseName(Path.GetFileName(fullName));

            //発見したFolderItemのプロパティから「再生時間」の値を取得します
            //引数の27で再生時間のプロパティNOを指定します
            var duration = directory.GetDetailsOf(folderItem, 27);
            //先頭から時間・分・秒の2桁ずつを取り出します
            // Assumes the Shell detail text is "hh:mm:ss" with two-digit fields at offsets 0, 3
            // and 6, e.g. "01:23:45" gives 1 h 23 min 45 s; any other layout throws and falls
            // through to zero.
            var hour = int.Parse(duration.Substring(0, 2));
            var minute = int.Parse(duration.Substring(3, 2));
            var second = int.Parse(duration.Substring(6, 2));
            return new TimeSpan(hour, minute, second);
        } catch {
            // An empty detail string, a missing file or a non-video file all end up here as
            // TimeSpan.Zero.
            return TimeSpan.Zero;
        }
    }


    [STAThread]
    public TimeSpan GetMovieDurationOld(string inputMoviePath) {
        // Skips ffprobe for anything FileType does not classify as "MovieFile".
        if (new FileType().GetFileType(inputMoviePath) != "MovieFile") return TimeSpan.Zero;

        using var process = new Process();

        // "-sexagesimal" makes ffprobe print the first video stream's duration as "h:mm:ss.micro",
        // which TimeSpan.Parse accepts.
        process.StartInfo = new ProcessStartInfo {
            FileName = FfprobePath,
            ArgumentList = {
                "-v", "error", "-select_streams", "v:0", "-show_entries", "stream=duration", "-sexagesimal",
                "-of", "default=noprint_wrappers=1:nokey=1", inputMoviePath
            },
            UseShellExecute = false,
            RedirectStandardOutput = true,
            CreateNoWindow = true
        };

        process.Start();
        var movieTime = new TimeSpan(0);
        try {
            // ReadLine already strips the line ending; a null line or unparsable text throws and
            // leaves the zero duration.
            movieTime = TimeSpan.Parse(process.StandardOutput.ReadLine().Replace("\r\n", ""));
            // WaitForExit is skipped when parsing throws.
            process.WaitForExit();
        } catch {
            Console.WriteLine("再生長の取得がちょっとおかしい");
        }

        return movieTime;
    }

    private static readonly string FfprobePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DLLs\ffprobe.exe");
}
