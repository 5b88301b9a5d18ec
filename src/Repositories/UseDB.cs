using Microsoft.Data.Sqlite;
using Dapper;
using System;
using System.IO;
using System.Collections.Generic;
using EvvaRo.Models;
using System.Collections.ObjectModel;
using System.Data.Common;
using static System.Net.Mime.MediaTypeNames;

namespace EvvaRo.Repositories
{
    /// <summary>
    /// Static data access over one SQLite file; each method opens and closes its own connection, so
    /// calls share no transaction and no state beyond the connection string.
    /// </summary>
    public class UseDB
    {
        /// <summary>
        /// Relative path, so the database lives under the process working directory, not
        /// necessarily beside the executable.
        /// </summary>
        static string dbFile = "DB/evvaro.db";
        static string backupFolder = "DB";
        static string connectionString = $"Data Source={dbFile}";

        #region プレイリスト削除
        /// <summary>
        /// A playlist is keyed by its registration timestamp text, so that string is the identity
        /// passed to every delete below.
        /// </summary>
        public static void DeletePlaylist(string tRegisterDateTime)
        {
            using (var conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                // All three deletes commit together, so a failure before Commit leaves the
                // playlist and its mapping rows untouched.
                using (var transaction = conn.BeginTransaction())
                {
                    // プレイリスト削除
                    string sql = "DELETE FROM TblPlaylists WHERE tRegisterDateTime = @tRegisterDateTime";
                    using (var cmd = new SqliteCommand(sql, conn, transaction))
                    {
                        cmd.Parameters.AddWithValue("@tRegisterDateTime", tRegisterDateTime);
                        cmd.ExecuteNonQuery();
                    }

                    // 関連する写真の削除
                    string deletePhotosSql = "DELETE FROM TblMapPhotos2Playlist WHERE tRegisterDateTime = @playlist_id";
                    using (var cmd = new SqliteCommand(deletePhotosSql, conn, transaction))
                    {
                        cmd.Parameters.AddWithValue("@playlist_id", tRegisterDateTime);
                        cmd.ExecuteNonQuery();
                    }

                    // 関連するメモの削除
                    string deleteMemosSql = "DELETE FROM TblMapMemos2Playlist WHERE tRegisterDateTime = @tPlaylistTitle";
                    using (var cmd = new SqliteCommand(deleteMemosSql, conn, transaction))
                    {
                        cmd.Parameters.AddWithValue("@tPlaylistTitle", tRegisterDateTime);
                        cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
            }
        }
        #endregion プレイリスト削除

        #region プレイリスト切り取り
        /// <summary>
        /// Removes only the playlist row; its photo and memo mappings are kept so a later paste can
        /// read the contents back by the same key.
        /// </summary>
        public static void CutPlaylist(string tRegisterDateTime)
        {
            using (var conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(System.Data.IsolationLevel.Serializable))
                {
                    // プレイリスト削除
                    string sql = "DELETE FROM TblPlaylists WHERE tRegisterDateTime = @tRegisterDateTime";
                    using (var cmd = new SqliteCommand(sql, conn, transaction))
                    {
                        cmd.Parameters.AddWithValue("@tRegisterDateTime", tRegisterDateTime);
                        cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
            }
        }
        #endregion プレイリスト切り取り

        #region 写真の登録
        /// <summary>
        /// Inserts a new TblPhotos row on every call, even when the same path already exists, then
        /// links that new row to the playlist at the given position.
        /// </summary>
        public static void InsertPhotoToPlaylist(string tRegisterDateTime, int iTheme, int iOrder, TblPhotos photo)
        {
            // Checked before opening the connection so a missing photo never starts a transaction.
            if (photo == null)
                throw new ArgumentNullException(nameof(photo), "写真が指定されていません");

            using (var conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // TblPhotosテーブルに写真を追加
                        string sqlPhoto = "INSERT INTO TblPhotos (tTitle, tPath, tRegisterDateTime, FavoriteLevel) VALUES (@tTitle, @tPath, @tRegisterDateTime, @FavoriteLevel) ";
                        using (var cmd = new SqliteCommand(sqlPhoto, conn, transaction))
                        {
                            cmd.Parameters.AddWithValue("@tTitle", photo.tTitle ?? (object)DBNull.Value);
                            cmd.Parameters.AddWithValue("@tPath", photo.tPath ?? (object)DBNull.Value);
                            // Null text fields are stored as SQL NULL because AddWithValue rejects
                            // a plain null value.
                            cmd.Parameters.AddWithValue("@tRegisterDateTime", photo.tRegisterDateTime ?? (object)DBNull.Value);
                            cmd.Parameters.AddWithValue("@FavoriteLevel", photo.FavoriteLevel);

                            cmd.ExecuteNonQuery();
                        }

                        // 最後に挿入されたphoto_idを取得
                        string sqlLastId = "SELECT last_insert_rowid()";
                        int photoId;
                        using (var cmd = new SqliteCommand(sqlLastId, conn, transaction))
                        {
                            photoId = Convert.ToInt32(cmd.ExecuteScalar());
                        }

                        // 中間テーブルに方向を追加
                        string sqlMap =
                            "INSERT INTO TblMapPhotos2Playlist (tRegisterDateTime, iTheme, photo_id, iOrder) " +
                            "VALUES (@playlist_date, @iTheme, @photo_id, @iOrder)";

                        using (var cmd = new SqliteCommand(sqlMap, conn, transaction))
                        {
                            cmd.Parameters.AddWithValue("@playlist_date", tRegisterDateTime);
                            cmd.Parameters.AddWithValue("@iTheme", iTheme);
                            cmd.Parameters.AddWithValue("@photo_id", photoId);
                            cmd.Parameters.AddWithValue("@iOrder", iOrder);
                            cmd.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }
        #endregion 写真の登録

        #region プレイリストの名称変更
        /// <summary>
        /// Runs without a transaction; an unknown key updates zero rows and raises no error.
        /// </summary>
        public static void UpdatePlaylistTitle(string tRegisterDateTime, string newTitle)
        {
            using (var conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                string sql = "UPDATE TblPlaylists SET tPlaylistTitle = @tPlaylistTitle WHERE tRegisterDateTime = @tRegisterDateTime";
                using (var cmd = new SqliteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@tPlaylistTitle", newTitle);
                    cmd.Parameters.AddWithValue("@tRegisterDateTime", tRegisterDateTime);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        #endregion プレイリストの名称変更

        #region プレイリスト登録
        /// <summary>
        /// The timestamp is the primary key, so two playlists created within the same second
        /// collide and ExecuteNonQuery throws.
        /// </summary>
        public static void InsertPlaylist(TblPlaylists playlist)
        {

            using (var conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                string sql = "INSERT INTO TblPlaylists (tPlaylistTitle, iTheme, tRegisterDateTime) VALUES (@tPlaylistTitle, @iTheme, @tRegisterDateTime)";
                using (var cmd = new SqliteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@tPlaylistTitle", playlist.tPlaylistTitle);
                    cmd.Parameters.AddWithValue("@iTheme", playlist.iTheme);
                    cmd.Parameters.AddWithValue("@tRegisterDateTime", playlist.tRegisterDateTime);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        #endregion プレイリスト登録

        #region プレイリストの読み込み
        /// <summary>
        /// Returns playlists in database order; callers sort by title themselves where needed.
        /// </summary>
        public static ObservableCollection<TblPlaylists> PlaylistsReadFromDB(int theme)
        {
            using var conn = new SqliteConnection(connectionString);
            conn.Open();

            var sql = "SELECT * FROM TblPlaylists WHERE iTheme = @Theme";
            var cmd = new SqliteCommand(sql, conn);
            cmd.Parameters.AddWithValue("@Theme", theme);

            var playlists = new ObservableCollection<TblPlaylists>();
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                playlists.Add(new TblPlaylists
                {
                    tPlaylistTitle = reader["tPlaylistTitle"].ToString(),
                    iTheme = Convert.ToInt32(reader["iTheme"]),
                    tRegisterDateTime = reader["tRegisterDateTime"].ToString()
                });
            }
            return playlists;
        }
        #endregion プレイリストの読み込み

        #region テーマの読み込み
        public static ObservableCollection<TblTheme> ThemesReadFromDB()
        {
            using var conn = new SqliteConnection(connectionString);
            conn.Open();

            var sql = "SELECT * FROM TblTheme";
            var cmd = new SqliteCommand(sql, conn);

            var themes = new ObservableCollection<TblTheme>();
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                themes.Add(new TblTheme
                {
                    sThemeName = reader["sThemeName"].ToString(),
                    iTheme = Convert.ToInt32(reader["iTheme"])
                });
            }
            return themes;
        }
        #endregion テーマの読み込み

        #region プレイリスト内の写真を表示する
        /// <summary>
        /// Takes the playlist timestamp key and returns its photos sorted by iOrder; an unknown key
        /// gives an empty list.
        /// </summary>
        public static List<TblPhotos> PhotosReadFromPlaylist(string playlistId)
        {
            var result = new List<TblPhotos>();

            using (SqliteConnection conn = new SqliteConnection(connectionString))
            {
                conn.Open();

                // プレイリストに含まれる写真をIDで検索して、ファイルパスを取得する
                string sql =
                    "SELECT p.tTitle, p.tPath, p.tRegisterDateTime, p.FavoriteLevel " +
                    "FROM TblPhotos p " +
                    "INNER JOIN TblMapPhotos2Playlist m ON p.photo_id = m.photo_id " +
                    "WHERE m.tRegisterDateTime = @playlist_id " +
                    "ORDER BY m.iOrder";

                using (SqliteCommand cmd = new SqliteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@playlist_id", playlistId);

                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var photo = new TblPhotos
                            {
                                tTitle = reader["tTitle"].ToString(),
                                tPath = reader["tPath"].ToString(),
                                tRegisterDateTime = reader["tRegisterDateTime"].ToString(),
                                FavoriteLevel = Convert.ToInt32(reader["FavoriteLevel"])
                            };
                            result.Add(photo);
                        }
                    }
                }
            }

            return result;
        }
        #endregion プレイリストの写真を表示する

        #region IsFirstTime
        //アプリの初期起動かどうか判定する
        public static bool IsFirstTime()
        {
            var dbDir = Path.GetDirectoryName(dbFile);
            if (!Directory.Exists(dbDir))
            {
                Directory.CreateDirectory(dbDir);
            }

            return !File.Exists(dbFile);
        }
        #endregion IsFirstTime

        #region CreateDB
        //DBを作成　DBがなければ新規作成する
        public static void CreateDB()
        {
            using (var conn = new SqliteConnection(connectionString))
            {
                conn.Open();

                // PlaylistsMapPhotos，TblMapMemo，TblMemosテーブルを作成
                string sql =
                "CREATE TABLE IF NOT EXISTS TblTheme(" +
                    "iTheme INTEGER PRIMARY KEY, " +
                    "sThemeName TEXT" +
                ");" +
                "CREATE TABLE IF NOT EXISTS TblPlaylists(" +
                    "tPlaylistTitle TEXT,iTheme INTEGER,tRegisterDateTime TEXT PRIMARY KEY" +
                ");" +
                "CREATE TABLE IF NOT EXISTS TblPhotos(" +
                    "photo_id INTEGER PRIMARY KEY AUTOINCREMENT,tTitle TEXT, tPath TEXT, tRegisterDateTime TEXT,FavoriteLevel INTEGER" +
                ");" +
                "CREATE TABLE IF NOT EXISTS TblMapPhotos2Playlist(" +
                    "tRegisterDateTime TEXT,iTheme INTEGER, photo_id INTEGER, iOrder INTEGER," +
                    "PRIMARY KEY (tRegisterDateTime,iTheme,photo_id)" +
                ");" +
                "CREATE TABLE IF NOT EXISTS TblMemos(" +
                    "tRegisterDateTime TEXT PRIMARY KEY,tText TEXT" +
                ");" +
                "CREATE TABLE IF NOT EXISTS TblRecentlyWatched(" +
                    "iThemeNow TEXT,tPathNow TEXT,tTitle TEXT,tSeekTime TEXT,tCurrentDate TEXT" +
                ");" +
                "CREATE TABLE IF NOT EXISTS TblMapMemos2Playlist(" +
                    "tRegisterDateTime TEXT, iTheme INTEGER, memo_id INTEGER, iOrder INTEGER," +
                    "PRIMARY KEY (tRegisterDateTime, iTheme, memo_id)" +
                ");";

                using (var cmd = new SqliteCommand(sql, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }
        #endregion CreateDB

        #region 最新の状況を読み込む
        //最新の状況を読み込む
        public static TblMediaModel MediaSessionReadFromDB()
        {
            using (SqliteConnection conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                string sql = "SELECT iThemeNow,tPathNow,tTitle,tSeekTime,tCurrentDate FROM TblRecentlyWatched";

                using (SqliteCommand cmd = new SqliteCommand(sql, conn))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return new TblMediaModel
                        {
                            iThemeNow = Convert.ToInt32(reader["iThemeNow"]),
                            tPathNow = reader["tPathNow"].ToString(),
                            tTitle = reader["tTitle"].ToString(),
                            tSeekTime = reader["tSeekTime"].ToString(),
                            tCurrentDate = reader["tCurrentDate"].ToString()
                        } ;
                    }
                }
            }
            return null;
        }

        #endregion 最新の状況を読み込む

        #region 最新の状況を更新する
        //最新の状況を更新する
        public static void MediaSessionWriteToDB(TblMediaModel recent)
        {
            using (SqliteConnection conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                string sqlSel = "SELECT iThemeNow,tPathNow,tTitle,tSeekTime,tCurrentDate FROM TblRecentlyWatched LIMIT 1";
                using (SqliteCommand cmd = new SqliteCommand(sqlSel, conn))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    // The update runs while the select reader is still open on the same
                    // connection.
                    if (reader.Read())
                    {
                        string sqlUpd = "UPDATE TblRecentlyWatched SET iThemeNow=@iThemeNow, tPathNow=@tPathNow, tTitle=@tTitle, tSeekTime=@tSeekTime, tCurrentDate=@tCurrentDate";
                        using (SqliteCommand cmd2 = new SqliteCommand(sqlUpd, conn))
                        {
                            cmd2.Parameters.AddWithValue("@iThemeNow", recent.iThemeNow);
                            cmd2.Parameters.AddWithValue("@tPathNow", recent.tPathNow);
                            cmd2.Parameters.AddWithValue("@tTitle", recent.tTitle);
                            cmd2.Parameters.AddWithValue("@tSeekTime", recent.tSeekTime);
                            cmd2.Parameters.AddWithValue("@tCurrentDate", recent.tCurrentDate);
                            cmd2.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        string sqlIns = "INSERT INTO TblRecentlyWatched (iThemeNow,tPathNow,tTitle,tSeekTime,tCurrentDate) VALUES (@iThemeNow,@tPathNow,@tTitle,@tSeekTime,@tCurrentDate)";
                        using (SqliteCommand cmd2 = new SqliteCommand(sqlIns, conn))
                        {
                            cmd2.Parameters.AddWithValue("@iThemeNow", recent.iThemeNow);
                            cmd2.Parameters.AddWithValue("@tPathNow", recent.tPathNow);
                            cmd2.Parameters.AddWithValue("@tTitle", recent.tTitle);
                            cmd2.Parameters.AddWithValue("@tSeekTime", recent.tSeekTime);
                            cmd2.Parameters.AddWithValue("@tCurrentDate", recent.tCurrentDate);
                            cmd2.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
        #endregion 最新の状況を更新する

        #region FavoriteLevelの変更
        /// <summary>
        /// Matches by path, so every TblPhotos row with this path gets the level, across all
        /// playlists that hold the file.
        /// </summary>
        public static void SetDBFavoriteLevel(string filePath, int favoriteLevel)
        {
            using (SqliteConnection conn = new SqliteConnection(connectionString))
            {
                conn.Open();

                string sql = "UPDATE TblPhotos SET FavoriteLevel = @FavoriteLevel WHERE tPath = @FilePath";

                using (SqliteCommand cmd = new SqliteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@FavoriteLevel", favoriteLevel);
                    cmd.Parameters.AddWithValue("@FilePath", filePath);

                    cmd.ExecuteNonQuery();
                }
            }
        }
        #endregion FavoriteLevelの変更

        #region FavoriteLevelを返す
        /// <summary>
        /// Returns the level of the first matching row; -99 means the path has no row yet.
        /// </summary>
        public static int GetDBFavoriteLevel(string filePath)
        {
            using (SqliteConnection conn = new SqliteConnection(connectionString))
            {
                conn.Open();

                string sql = "SELECT FavoriteLevel FROM TblPhotos WHERE tPath = @FilePath";

                using (SqliteCommand cmd = new SqliteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@FilePath", filePath);

                    object result = cmd.ExecuteScalar();

                    // A row whose FavoriteLevel is NULL yields DBNull, which is not null here, so
                    // Convert would throw on it.
                    if (result != null)
                    {
                        return Convert.ToInt32(result);
                    }
                }
            }
            return -99;
        }

        #endregion FavoriteLevelを返す
    }
}
