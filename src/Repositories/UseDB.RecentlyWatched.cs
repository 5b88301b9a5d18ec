/*
 * Keeps a small SQLite store at a relative DB path: IsFirstTime reports whether the file is still
 * missing, CreateDB builds the tables, and MediaSessionReadFromDB and MediaSessionWriteToDB read
 * and write one row of last-watched state. All of them reach the file through connectionString,
 * which is separate from the DbPath used by the other UseDB methods. Opening a connection with
 * Microsoft.Data.Sqlite creates an empty file when none exists. IsFirstTime therefore has to be
 * asked before anything here opens one, or it will report false for an empty database.
 */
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
    public partial class UseDB
    {
        /// <summary>
        /// A relative path, so the file is found from the process's current directory and not from
        /// the executable's folder.
        /// </summary>
        static string dbFile = "DB/evvaro.db";
        static string backupFolder = "DB";
        static string connectionString = $"Data Source={dbFile}";

        #region IsFirstTime
        //アプリの初期起動かどうか判定する
        public static bool IsFirstTime()
        {
            // The folder is created here because opening a connection creates a missing file but
            // not a missing folder, and CreateDB does not create it.
            var dbDir = Path.GetDirectoryName(dbFile);
            if (!Directory.Exists(dbDir))
            {
                Directory.CreateDirectory(dbDir);
            }

            // True only while the file is absent; once CreateDB or any other method here has
            // opened a connection, this turns false.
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

                // TblPlaylists is keyed by its registration time string, so two playlists with the
                // same timestamp cannot both be stored; TblRecentlyWatched has no key and relies
                // on MediaSessionWriteToDB to keep it at one row.
                using (var cmd = new SqliteCommand(sql, conn))
                {
                    // Microsoft.Data.Sqlite runs each statement in the command text in turn, so
                    // one call creates all seven tables; because each uses IF NOT EXISTS, a rerun
                    // leaves existing tables and their rows as they are.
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
                // There is no WHERE or ORDER BY, because the table is kept at one row and only the
                // first row returned is used.
                string sql = "SELECT iThemeNow,tPathNow,tTitle,tSeekTime,tCurrentDate FROM TblRecentlyWatched";

                using (SqliteCommand cmd = new SqliteCommand(sql, conn))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    // An empty table falls through to the null return below, which callers must
                    // treat as no saved session.
                    if (reader.Read())
                    {
                        // iThemeNow is declared TEXT but read with Convert.ToInt32, so a stored
                        // "3" becomes 3; a NULL in that column makes Convert throw
                        // InvalidCastException.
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
                    if (reader.Read())
                    {
                        // There is no WHERE clause, so every row is overwritten; together with the
                        // insert branch this keeps the table at a single row.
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
                        // Reached only when the table is empty, so the insert happens once and
                        // later saves take the update path.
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

    }
}
