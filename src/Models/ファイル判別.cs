/*
 * Classifies a file name as image, movie or music media purely from its extension, without opening
 * the file. Each test lower-cases the text after the last dot and matches it exactly against a
 * fixed list of labels. IsSupportedMedia accepts a name when any of the three tests does.
 */
using System;
using System.IO;

namespace EvvaRo.Models;

/// <summary>
/// Has no fields, so its methods share no state and may be called in any order.
/// </summary>
public static class ファイル判別
{
    /// <summary>
    /// 対応しているメディアファイルか
    /// </summary>
    public static bool IsSupportedMedia(string file)
    {
        // Evaluates image, then movie, then music, and stops at the first true; a name like
        // clip.wav is settled by Is_Movie, and Is_Music is not called.
        return Is_Image(file) || Is_Movie(file) || Is_Music(file);
    }

    /// <summary>
    /// このアプリで対応している画像ファイルか
    /// </summary>
    public static bool Is_Image(string file_name)
    {
        bool result = false;
        // Path.GetExtension returns the last segment with its dot, so photo.backup.PNG gives .PNG,
        // which is lowered to .png and accepted; a name without an extension matches no case and
        // reaches default.
        switch (Path.GetExtension(file_name).ToLower())
        {

            // Matching is exact on the whole extension: .jpg and .jpeg are each listed, while a
            // label such as .jpe is not and returns false.
            case
            ".ico"
            or ".jpg"
            or ".tif"
            or ".bmp"
            or ".bpg"
            or ".gif"
            or ".pcx"
            or ".png"
            or ".pnm"
            or ".xcf"
            or ".jpeg"
            or ".heic"
            or ".ilbm"
            or ".tiff"
            or ".webp"
            or ".mxpeg"
            or ".targa":
                result = true;
                break;
            default:
                result = false;
                break;
        }
        // Returns the flag set by whichever switch branch ran.
        return result;
    }

    public static bool Is_Movie(string file_name)
    {
        bool result = false;
        // A null name returns false here, before any extension is taken.
        if (file_name == null)
        {
            return false;
        }
        // For movie.final.MKV, the last segment .MKV becomes .mkv and matches its case below.
        switch (Path.GetExtension(file_name).ToLower())
        {
            // Each label gets its own case that sets true and breaks. A new entry must be written
            // in lower case with its leading dot, because the input is lower-cased before
            // comparison and an upper-case label would never match.
            case ".x264": result = true; break;
            case ".3gp": result = true; break;
            case ".3iv2": result = true; break;
            case ".3ivd": result = true; break;
            case ".a52": result = true; break;
            case ".aac": result = true; break;
            case ".asf": result = true; break;
            case ".asv1": result = true; break;
            case ".asv2": result = true; break;
            case ".au": result = true; break;
            case ".avc1": result = true; break;
            case ".avi": result = true; break;
            case ".bbcd": result = true; break;
            case ".col0": result = true; break;
            case ".col1": result = true; break;
            case ".cvid": result = true; break;
            case ".davc": result = true; break;
            case ".div1": result = true; break;
            case ".div2": result = true; break;
            case ".div3": result = true; break;
            case ".div4": result = true; break;
            case ".div5": result = true; break;
            case ".div6": result = true; break;
            case ".divx": result = true; break;
            case ".dts": result = true; break;
            case ".dv": result = true; break;
            case ".xa": result = true; break;
            case ".flac": result = true; break;
            case ".flv": result = true; break;
            case ".fmp4": result = true; break;
            case ".fsv1": result = true; break;
            case ".h261": result = true; break;
            case ".h262": result = true; break;
            case ".h263": result = true; break;
            case ".h264": result = true; break;
            case ".hdv1": result = true; break;
            case ".hdv2": result = true; break;
            case ".hdv3": result = true; break;
            case ".iv31": result = true; break;
            case ".iv32": result = true; break;
            case ".iv41": result = true; break;
            case ".iv51": result = true; break;
            case ".m4s2": result = true; break;
            case ".m4v": result = true; break;
            case ".mka": result = true; break;
            case ".mkv": result = true; break;
            case ".mov": result = true; break;
            case ".mp1v": result = true; break;
            case ".mp2": result = true; break;
            case ".mp2v": result = true; break;
            case ".mp4": result = true; break;
            case ".mp41": result = true; break;
            case ".mp42": result = true; break;
            case ".mp4s": result = true; break;
            case ".mp4v": result = true; break;
            case ".mpeg": result = true; break;
            case ".mpg": result = true; break;
            case ".mpg1": result = true; break;
            case ".mpg2": result = true; break;
            case ".mpg3": result = true; break;
            case ".mpg4": result = true; break;
            case ".mx*n": result = true; break;
            case ".mx*p": result = true; break;
            case ".nsc": result = true; break;
            case ".nsv": result = true; break;
            case ".nut": result = true; break;
            // .ogg also appears in Is_Music, so an .ogg name is reported as both movie and music.
            case ".ogg": result = true; break;
            case ".ogm": result = true; break;
            case ".pim1": result = true; break;
            case ".qdrw": result = true; break;
            case ".qpeg": result = true; break;
            case ".ra": result = true; break;
            case ".ram": result = true; break;
            case ".rle": result = true; break;
            case ".rm": result = true; break;
            case ".rmbv": result = true; break;
            case ".rpza": result = true; break;
            case ".rv": result = true; break;
            case ".rv10": result = true; break;
            case ".rv13": result = true; break;
            case ".rv20": result = true; break;
            case ".s264": result = true; break;
            case ".smc": result = true; break;
            case ".smp4": result = true; break;
            // This label contains a space, so it matches only when the text after the last dot is
            // exactly svq followed by a space and 1.
            case ".svq 1": result = true; break;
            case ".svq 3": result = true; break;
            case ".tac": result = true; break;
            case ".thra": result = true; break;
            case ".ts": result = true; break;
            case ".tta": result = true; break;
            case ".ty": result = true; break;
            case ".vcr2": result = true; break;
            case ".vid": result = true; break;
            case ".vp3": result = true; break;
            case ".vp30": result = true; break;
            case ".vp31": result = true; break;
            case ".vp5": result = true; break;
            case ".vp50": result = true; break;
            case ".vp51": result = true; break;
            case ".vp6a": result = true; break;
            case ".vp6f": result = true; break;
            case ".vssh": result = true; break;
            // .wav is likewise in both this list and Is_Music.
            case ".wav": result = true; break;
            case ".wmv": result = true; break;
            case ".wmv1": result = true; break;
            case ".wmv2": result = true; break;
            case ".wmv3": result = true; break;
            case ".wmva": result = true; break;
            case ".wvc1": result = true; break;
            case ".xvid": result = true; break;
            case ".vob": result = true; break;
            case ".iso": result = true; break;
            case ".webm": result = true; break;
            case ".ifo": result = true; break;
            case ".vp60": result = true; break;
            case ".vp61": result = true; break;
            case ".vp62": result = true; break;
            // Any extension not listed above returns false.
            default:
                result = false;
                break;
        }

        return result;
    }

    public static bool Is_Music(string file_name)
    {
        bool result = false;
        // Uses the same lower-cased last-extension rule, so voice.MP3 becomes .mp3 and is accepted
        // by the pattern below.
        switch (Path.GetExtension(file_name).ToLower())
        {
            // The or-pattern is true when the extension equals any one label. Labels are compared
            // exactly, so .mpga passes here but .mpg does not.
            case
            ".mp3"
            or ".m4a"
            or ".ogg"
            or ".wav"
            or ".28_8"
            or ".a52b"
            or ".vorb"
            or ".alac"
            or ".atrc"
            or ".ilbc"
            or ".raac"
            or ".sonc"
            or ".cook"
            or ".dnet"
            or ".lame"
            or ".lpcj"
            or ".mp4a"
            or ".mpga"
            or ".qclp"
            or ".racp"
            or ".ralf"
            or ".samr"
            or ".sipr"
            or ".spex"
            or ".wma1"
            or ".wma2"
            :
                result = true;
                break;
            default:
                result = false;
                break;
        }
        return result;
    }
}
