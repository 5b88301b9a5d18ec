using System.Diagnostics;

namespace EvvaRo.Helper;

public class VideoInfoHelper
{
    /// <summary>
    /// Returns the container duration that ffprobe reports, or null when the tool cannot start, its
    /// output does not parse, or any exception is thrown.
    /// </summary>
    public static TimeSpan? GetVideoDuration(string filePath)
    {
        try
        {
            // This path is relative, so it resolves against the process's current working
            // directory, not the executable's folder.
            var ffprobePath = @"DLLs\ffprobe.exe";

            // ffprobeコマンドの実行オプション
            var psi = new ProcessStartInfo
            {
                FileName = ffprobePath,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            psi.ArgumentList.Add("-v");
            psi.ArgumentList.Add("error");
            psi.ArgumentList.Add("-show_entries");
            psi.ArgumentList.Add("format=duration");
            psi.ArgumentList.Add("-of");
            // These options make ffprobe print only the bare seconds value, for example
            // "12.345000", with no key or section wrapper.
            psi.ArgumentList.Add("default=noprint_wrappers=1:nokey=1");
            // ArgumentList quotes each entry on its own, so paths that contain spaces reach
            // ffprobe as one argument.
            psi.ArgumentList.Add(filePath ?? string.Empty);

            // ffprobeプロセスの作成と実行
            using (var process = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe buffer
                // cannot block the child process.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                // Parsing uses the current culture, so with a decimal-comma culture "12.5" may
                // fail to parse or be read as a different number.
                if (double.TryParse(output, out double seconds))
                {
                    return TimeSpan.FromSeconds(seconds);
                }
            }
        }
        catch (Exception ex)
        {
            // エラーハンドリング
            Console.WriteLine("ffprobe 実行エラー: " + ex.Message);
        }

        return null;
    }
}
