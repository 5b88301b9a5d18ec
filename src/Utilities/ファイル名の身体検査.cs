/*
 * Cleans only the file-name part of a path and leaves the directory untouched. Emoji and some
 * full-width symbols are removed first, then characters Windows forbids in names.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace EvvaRo.Utilities;

public class ファイル名の身体検査 {
    /// <summary>
    /// For example, "C:\v\「Hi」？:x.mp4" loses 「」？ in the first pass and ':' in the second, giving
    /// "C:\v\Hix.mp4".
    /// </summary>
    public static string 身体検査後のファイル名(string input) {
        var directory = Path.GetDirectoryName(input);
        var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(input);
        fileNameWithoutExtension = 絵文字や特定の記号を削除(fileNameWithoutExtension);
        fileNameWithoutExtension = Windowsのファイル名で使用できない文字を削除(fileNameWithoutExtension);
        var extension = Path.GetExtension(input);

        directory ??= string.Empty;

        return Path.Combine(directory, fileNameWithoutExtension + extension);
    }

    /// <summary>
    /// Same cleaning, but any extension is replaced, so "clip.mp4" becomes "clip.jpg".
    /// </summary>
    public static string 身体検査後のjpgファイル名(string input) {
        var directory = Path.GetDirectoryName(input);
        var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(input);
        fileNameWithoutExtension = 絵文字や特定の記号を削除(fileNameWithoutExtension);
        fileNameWithoutExtension = Windowsのファイル名で使用できない文字を削除(fileNameWithoutExtension);
        directory ??= string.Empty;
        return Path.Combine(directory, fileNameWithoutExtension + ".jpg");
    }

    private static string Windowsのファイル名で使用できない文字を削除(string input) {
        // 使用できない文字の正規表現パターン
        var invalidCharsPattern = @"[<>:""/\\|?*]";

        // 正規表現を使用して不正な文字を削除
        return Regex.Replace(input, invalidCharsPattern, "");
    }

    private static string 絵文字や特定の記号を削除(string input) {
        // 絵文字や特定の記号の正規表現パターン
        var emojiPattern = @"[\u2600-\u27BF\u200D\uFE0F]|\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDE4F]|\uD83E[\uDD00-\uDDFF\uDE70-\uDEFF]";
        var temp = Regex.Replace(input, emojiPattern, "");
        // 正規表現を使用して絵文字や特定の記号を削除
        var symbolPattern = @"[？！「」『』]";
        return Regex.Replace(temp, symbolPattern, "");
    }
}
