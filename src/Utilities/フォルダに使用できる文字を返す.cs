/*
 * Offers three independent string cleaners: one strips path-invalid characters, one HTML-decodes
 * and strips a few control characters, and one removes emoji.
 */
using System.Text.RegularExpressions;
using System.Web;

namespace EvvaRo.Utilities;

public class フォルダに使用できる文字を返す {
    /// <summary>
    /// Joins the invalid file-name and path character sets into one class, so "a?b|c" becomes
    /// "abc".
    /// </summary>
    public string Get使用可能文字(string invalidFilename) {
        // 無効な文字を取得
        var invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

        // 無効な文字の正規表現パターンを作成
        var regex = new Regex(string.Format("[{0}]", Regex.Escape(invalidChars)));

        // 無効な文字を削除して新しいファイル名を返す
        invalidFilename = regex.Replace(invalidFilename, "");

        return invalidFilename;
    }

    /// <summary>
    /// Decoding comes first, so "&amp;lt;b&amp;gt;" becomes "&lt;b&gt;" and stays, since only \0,
    /// \x01 and \x02 are removed.
    /// </summary>
    public string Get有効文字列(string input) {
        // エスケープ文字をデコード
        return RemoveInvalidCharacters(HttpUtility.HtmlDecode(input));
    }

    static string RemoveInvalidCharacters(string input) {
        // 代表的な無効文字
        var invalidChars = new[] { '\0', '\x0001', '\x0002' };

        // 無効文字を削除
        foreach (var c in invalidChars) {
            input = input.Replace(c.ToString(), "");
        }

        return input;
    }

    public string 絵文字の削除(string input) {
        // 絵文字を削除する正規表現パターン
        var pattern = @"[\u2600-\u27BF]|\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDE4F]";

        // 絵文字を含むタイトルから絵文字を削除して返す
        return Regex.Replace(input, pattern, "");
    }
}
