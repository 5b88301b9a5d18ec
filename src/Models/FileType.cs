/*
 * Sorts a file name into one of four category strings by its extension alone, without opening the
 * file. GetFileType asks three private checks in turn, picture, then movie, then music, and
 * returns the label of the first that accepts; if none does it returns "UnKnownFile". Each check
 * pulls the extension itself with Path.GetExtension and lowercases it, so matching ignores case,
 * and each compares against its own fixed list. Nothing is stored between calls, so an instance
 * holds no state.
 */
using System.IO;

namespace EvvaRo.Models;

public sealed class FileType
{
    public FileType()
    {
    }

    /// <summary>
    /// The order of the checks decides the label. For example "Song.FLAC" gives ".flac", which
    /// IsPicture rejects and IsMovie's list contains, so the result is "MovieFile" and IsMusic is
    /// never asked. A null name gives a null extension in every check and ends at "UnKnownFile".
    /// </summary>
    public string GetFileType(string fileName)
    {
        if (IsPicture(fileName))
        {
            return "PictureFile";
        }

        if (IsMovie(fileName))
        {
            return "MovieFile";
        }

        if (IsMusic(fileName))
        {
            return "MusicFile";
        }

        // Reached for null, empty, dotless or unlisted extensions, e.g. "readme" or "data.xyz".
        return "UnKnownFile";
    }

    private bool IsPicture(string APath)
    {
        // 拡張子チェック
        var Extent = Path.GetExtension(APath)?.ToLowerInvariant();
        // Path.GetExtension takes only the last dot segment, so "scan.tar.png" yields ".png". A
        // name with no dot yields an empty string and a null path yields null; both fall to the
        // discard arm and return false.
        return Extent switch
        {
            ".jpg" => true,
            ".tif" => true,
            ".bmp" => true,
            ".bpg" => true,
            ".gif" => true,
            ".pcx" => true,
            ".png" => true,
            ".pnm" => true,
            ".xcf" => true,
            ".jpeg" => true,
            ".heic" => true,
            ".ilbm" => true,
            ".tiff" => true,
            ".webp" => true,
            ".mxpeg" => true,
            ".targa" => true,
            _ => false
        };
    }

    private bool IsMovie(string APath)
    {
        // Each helper recomputes the extension rather than receiving it, so one GetFileType call
        // may run Path.GetExtension up to three times.
        var Extent = Path.GetExtension(APath)?.ToLowerInvariant();
        // Case labels are compared as exact strings, so an entry containing a space or an asterisk
        // matches only an extension with those same characters, not a pattern. Any extension
        // absent from the list, including empty or null, hits default.
        switch (Extent)
        {
            case ".asf": return true;
            case ".asv1": return true;
            case ".asv2": return true;
            case ".au": return true;
            case ".avc1": return true;
            case ".avi": return true;
            case ".bbcd": return true;
            case ".col0": return true;
            case ".col1": return true;
            case ".cvid": return true;
            case ".davc": return true;
            case ".div1": return true;
            case ".div2": return true;
            case ".div3": return true;
            case ".div4": return true;
            case ".div5": return true;
            case ".div6": return true;
            case ".divx": return true;
            case ".dts": return true;
            case ".dv": return true;
            case ".flac": return true;
            case ".flv": return true;
            case ".fmp4": return true;
            case ".fsv1": return true;
            case ".h261": return true;
            case ".h262": return true;
            case ".h263": return true;
            case ".h264": return true;
            case ".hdv1": return true;
            case ".hdv2": return true;
            case ".hdv3": return true;
            case ".iv31": return true;
            case ".iv32": return true;
            case ".iv41": return true;
            case ".iv51": return true;
            case ".m4s2": return true;
            case ".mka": return true;
            case ".mkv": return true;
            case ".mov": return true;
            case ".mp1v": return true;
            case ".mp2": return true;
            case ".mp2v": return true;
            case ".mp4": return true;
            case ".mp41": return true;
            case ".mp42": return true;
            case ".mp4s": return true;
            case ".mp4v": return true;
            case ".mpeg": return true;
            case ".mpg": return true;
            case ".mpg1": return true;
            case ".mpg2": return true;
            case ".mpg3": return true;
            case ".mpg4": return true;
            case ".mx*n": return true;
            case ".mx*p": return true;
            case ".nsc": return true;
            case ".nsv": return true;
            case ".nut": return true;
            case ".ogg": return true;
            case ".ogm": return true;
            case ".pim1": return true;
            case ".qdrw": return true;
            case ".qpeg": return true;
            case ".ra": return true;
            case ".ram": return true;
            case ".rle": return true;
            case ".rm": return true;
            case ".rmbv": return true;
            case ".rpza": return true;
            case ".rv": return true;
            case ".rv10": return true;
            case ".rv13": return true;
            case ".rv20": return true;
            case ".s264": return true;
            case ".smc": return true;
            case ".smp4": return true;
            case ".svq 1": return true;
            case ".svq 3": return true;
            case ".tac": return true;
            case ".thra": return true;
            case ".ts": return true;
            case ".tta": return true;
            case ".ty": return true;
            case ".vcr2": return true;
            case ".vid": return true;
            case ".vp3": return true;
            case ".vp30": return true;
            case ".vp31": return true;
            case ".vp5": return true;
            case ".vp50": return true;
            case ".vp51": return true;
            case ".vp60": return true;
            case ".vp61": return true;
            case ".vp62": return true;
            case ".vp6a": return true;
            case ".vp6f": return true;
            case ".vssh": return true;
            case ".wmv": return true;
            case ".wmv1": return true;
            case ".wmv2": return true;
            case ".wmv3": return true;
            case ".wmva": return true;
            case ".wvc1": return true;
            case ".x264": return true;
            case ".xa": return true;
            case ".xvid": return true;
            case ".3gp": return true;
            case ".3iv2": return true;
            case ".3ivd": return true;
            case ".a52": return true;
            case ".aac": return true;

            default:
                return false;
        }
    }

    private bool IsMusic(string APath)
    {
        var Extent = Path.GetExtension(APath)?.ToLowerInvariant();
        // Checked last, so it only sees names whose extension neither earlier list accepted; for
        // example "track.Mp3" lowercases to ".mp3", returns true here and gives "MusicFile".
        return Extent switch
        {
            ".mp3" => true, //MPEG-1またはMPEG-2
            ".m4a" => true, //AAC
            ".wav" => true, //PCM /ADPCMシ
            ".28_8" => true, //rm
            ".a52b" => true, //ac3
            ".vorb" => true, //Vorbis
            ".alac" => true, //ALAC
            ".atrc" => true, //ATRAC3/ ATRAC3Pl us
            ".ilbc" => true, //iLBC
            ".raac" => true, //rm
            ".sonc" => true, //rm
            ".cook" => true, //rm
            ".dnet" => true, //DnET
            ".lame" => true, //＊raw
            ".lpcj" => true, //Lei shi Pcm Johun
            ".mp4a" => true, //AAC
            ".mpga" => true, //mp3
            ".qclp" => true, //QCELP
            ".racp" => true, //ram
            ".ralf" => true, //ram
            ".samr" => true, //AMR
            ".sipr" => true, //sipr
            ".spex" => true, //Speex
            ".wma1" => true, //WMA1/ WMA2/ WMA9 Pro
            ".wma2" => true, //WMA1/ WMA2/ WMA9 Pro
            _ => false,//UnKnown
        };
    }
}
