/*
 * Page code-behind that records the current time-slice photo and grabs single video frames.
 * UpdatePhoto stores the photo in application-wide properties under a fixed key and clears the
 * slice-time combo box. Get動画サムネイルBitmap runs the bundled ffmpeg to decode one frame and builds a
 * GDI+ Bitmap from its output.
 */
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using EvvaRo.Models;
using System.Threading.Tasks;
using System.Threading;

namespace EvvaRo.Views
{
    public partial class SlicedMoviePage : Page
    {
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Leaves the slice-time combo box without a selection each time the page loads.
            CmbMySliceTime.SelectedItem = null;
        }
        public SlicedMoviePage()
        {
            InitializeComponent();
        }

        public void UpdatePhoto(TblPhotos photo)
        {
            Application.Current.Properties["現在のタイムスライス対象"] = photo;
            CmbMySliceTime.SelectedItem = null;
        }

        public async Task<string> タイムスライスの表示(long 再生長, double スライス間隔, CancellationToken token)
        {
            return "";
        }

        public Bitmap? Get動画サムネイルBitmap(string filePath, int 経過秒数)
        {
            // Negative offsets and files that ファイル判別.Is_Movie rejects return null before any
            // process starts.
            if (経過秒数 < 0) return null;
            if (!ファイル判別.Is_Movie(filePath)) return null;

            using var process = new Process();
            process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DLLs\ffmpeg.exe");
            // -ss before -i seeks the input, -vframes 1 keeps one frame, and image2 to pipe:1
            // writes it to stdout; ArgumentList passes each item separately, so paths with spaces
            // need no quoting.
            foreach (var arg in new[] { "-ss", 経過秒数.ToString(), "-i", filePath, "-vframes", "1", "-f", "image2", "pipe:1" })
                process.StartInfo.ArgumentList.Add(arg);
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.Start();

            Bitmap? bm = null;
            try
            {
                // Reads the frame straight from ffmpeg's stdout pipe; the process is disposed on
                // return.
                bm = new Bitmap(process.StandardOutput.BaseStream);
            }
            catch
            {
                // A decoding failure yields a 1x1 bitmap, so null comes back only for rejected
                // input.
                bm = new Bitmap(1, 1);
            }
            return bm;
        }

        private byte[] ReadBinaryData(Stream stream)
        {
            using var memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }
    }
}
