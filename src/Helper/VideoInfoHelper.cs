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
            // 実行ファイルのフォルダの DLLs から探す（作業フォルダには依らない）
            var ffprobePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DLLs\ffprobe.exe");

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
                // Standard error is drained in the background and standard output is read to the
                // end before WaitForExit, so neither full pipe buffer can block the child process.
                process.BeginErrorReadLine();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                // ffprobe always writes a dot as the decimal separator, whatever the culture.
                if (double.TryParse(output, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double seconds))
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
