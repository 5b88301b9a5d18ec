/*
 * Builds the application's SQLite database file in the user's roaming application-data folder and
 * creates its tables on first run. CreateDataBase is the entry point and calls one creator per
 * table. Each creator builds its connection string from GetFilePath and asks IsTable whether
 * sqlite_master already lists the table. If it does, the creator returns early; otherwise it opens
 * its own connection and runs CREATE TABLE. TblTheme is seeded right after it is created, while
 * TblMyHistory goes through the static DbPath set by SetDbPath and relies on CREATE TABLE IF NOT
 * EXISTS.
 */
using System.IO;
using Dapper;
using Microsoft.Data.Sqlite;

namespace EvvaRo.Repositories;

/// <summary>
/// Holds no instance state, because every call recomputes the path, so any instance behaves the
/// same.
/// </summary>
public sealed class CreateDB {
    /// <summary>
    /// CreateTblMyHistory uses this as its full connection string. The initial value names a file
    /// relative to the working directory until SetDbPath replaces it.
    /// </summary>
    public static string DbPath = "Data Source=T_Player_MVVM.db";

    /// <summary>
    /// Yields "Data Source=" followed by the full file path, and calling it also makes sure the
    /// folder exists.
    /// </summary>
    public string GetConnectionString() {
        return "Data Source=" + GetFilePath();
    }

    /// <summary>
    /// Sets the path that CreateTblMyHistory uses; it names the same file as GetFilePath, so
    /// TblMyHistory lives beside the other tables.
    /// </summary>
    static void SetDbPath() {
        var directoryPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalbeDex",
                "T_Player_MVVM");
        Directory.CreateDirectory(directoryPath);
        var dbFilePath = Path.Combine(directoryPath, "T_Player_MVVM.db");
        DbPath = "Data Source=" + dbFilePath;
    }

    string GetFilePath() {
        var filePath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalbeDex",
                "T_Player_MVVM");
        // CreateDirectory does nothing when the folder already exists, so repeating it on every
        // call is harmless. It has to run before any open, because SQLite creates a missing file
        // but not missing folders.
        Directory.CreateDirectory(filePath);
        return Path.Combine(filePath, "T_Player_MVVM.db");
    }

    /// <summary>
    /// Returns true when sqlite_master lists a table of exactly this name. The name is bound
    /// through $name rather than spliced into the SQL.
    /// </summary>
    bool IsTable(string db_table) {
        // 接続オブジェクトを作成
        // 接続

        using (var conn = new SqliteConnection(GetConnectionString())) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                comm.CommandText = "select count(*) " +
                                   "from sqlite_master " +
                                   "where type='table' " +
                                   "and name=$name;";
                comm.Parameters.AddWithValue("$name", db_table);
                using (var reader = comm.ExecuteReader()) {
                    reader.Read();
                    // count(*) always returns one row, so Read has a row, and the column is found
                    // by its expression text. A missing table gives 0 and so false; an existing
                    // one gives 1.
                    if (Convert.ToInt32(reader["count(*)"].ToString()) == 0) {
                        return false;
                    }

                    return true;
                }
            }

            conn.Close();
        }
    }

    /// <summary>
    /// No table refers to another, so the order here is free. Running this again on an existing
    /// database leaves existing tables and their rows as they are.
    /// </summary>
    public void CreateDataBase() {
        CreateTblHearts();
        CreateTblKeywords();
        CreateTblPhotos();
        CreateTblPlayInfo();
        CreateTblPlaylists();
        CreateTblResume();
        CreateTblTheme();
        // Opens the file through SetDbPath, which names the same file as GetConnectionString.
        CreateTblMyHistory();
    }

    void CreateTblHearts() {
        var connectionString = GetConnectionString();

        // Every IsTable-based creator below repeats this check. A table that already exists is
        // kept even if its columns differ from the ones written here.
        if (IsTable("TblHearts")) return;

        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                // tPath is both UNIQUE and the key, so each path has exactly one heart value.
                comm.CommandText =
                    "CREATE TABLE TblHearts" +
                    "(tPath TEXT NOT NULL UNIQUE," +
                    "iHeart INTEGER NOT NULL," +
                    "PRIMARY KEY(tPath))";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }
    }

    void CreateTblKeywords() {
        var connectionString = GetConnectionString();

        if (IsTable("TblKeywords")) return;

        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                // One keyword row per path; a second insert for the same tPath fails on the key.
                comm.CommandText =
                    "CREATE TABLE TblKeywords" +
                    "(tPath TEXT NOT NULL UNIQUE," +
                    "tKeyword TEXT NOT NULL," +
                    "PRIMARY KEY(tPath))";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }
    }

    void CreateTblPhotos() {
        var connectionString = GetConnectionString();

        if (IsTable("TblPhotos")) return;

        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                // ID autoincrements, so several rows may share a tPath. iColorA defaults to 255,
                // while R, G and B must be supplied on insert.
                comm.CommandText =
                    "CREATE TABLE TblPhotos" +
                    "(ID INTEGER NOT NULL UNIQUE," +
                    "tRegisterDateTime TEXT NOT NULL," +
                    "tPath TEXT NOT NULL," +
                    "tTitle TEXT NOT NULL," +
                    "iOrder INTEGER NOT NULL," +
                    "iColorA INTEGER NOT NULL DEFAULT 255," +
                    "iColorR INTEGER NOT NULL," +
                    "iColorG INTEGER NOT NULL," +
                    "iColorB INTEGER NOT NULL," +
                    "PRIMARY KEY(ID AUTOINCREMENT))";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }
    }

    void CreateTblPlayInfo() {
        var connectionString = GetConnectionString();

        if (IsTable("TblPlayInfo")) return;

        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                // One row per path; the play time is stored as TEXT.
                comm.CommandText =
                    "CREATE TABLE TblPlayInfo" +
                    "(tPath TEXT NOT NULL UNIQUE," +
                    "iPlayCount INTEGER NOT NULL," +
                    "tPlayDateTime TEXT NOT NULL," +
                    "tTitle TEXT NOT NULL," +
                    "PRIMARY KEY(tPath))";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }
    }

    void CreateTblPlaylists() {
        var connectionString = GetConnectionString();

        if (IsTable("TblPlaylists")) return;

        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                // The registration time text is the key, so two playlists with the same timestamp
                // string cannot both be stored. No foreign key ties iTheme to TblTheme.
                comm.CommandText =
                    "CREATE TABLE TblPlaylists" +
                    "(tRegisterDateTime TEXT NOT NULL UNIQUE," +
                    "iTheme INTEGER NOT NULL," +
                    "tPlaylistPath  TEXT NOT NULL," +
                    "tPlaylistTitle TEXT NOT NULL," +
                    "iPlaylistHeart INTEGER NOT NULL,"
                    + "iOrder INTEGER NOT NULL," +
                    "iColorA INTEGER NOT NULL DEFAULT 255," +
                    "iColorR INTEGER NOT NULL," +
                    "iColorG INTEGER NOT NULL," +
                    "iColorB INTEGER NOT NULL," +
                    "PRIMARY KEY(tRegisterDateTime))";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }
    }

    void CreateTblResume() {
        var connectionString = GetConnectionString();

        if (IsTable("TblResume")) return;

        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                // One row per path holding four REAL values.
                comm.CommandText =
                    "CREATE TABLE TblResume" +
                    "(tPath TEXT NOT NULL UNIQUE," +
                    "rPosition REAL NOT NULL," +
                    "rTime REAL NOT NULL,"
                    + "rA REAL NOT NULL,"
                    + "rB REAL NOT NULL,"
                    + "PRIMARY KEY(tPath))";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }
    }

    /// <summary>
    /// Public, so callers outside CreateDataBase can run it as well.
    /// </summary>
    public void CreateTblTheme() {
        var connectionString = GetConnectionString();

        // Returning here also skips the seed inserts, so the 20 theme rows are written only when
        // the table is new.
        if (IsTable("TblTheme")) return;

        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                comm.CommandText =
                    "CREATE TABLE TblTheme" +
                    "(iTheme      INTEGER NOT NULL UNIQUE," +
                    "tThemeTitle TEXT NOT NULL," +
                    "PRIMARY KEY(iTheme))";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }

        // Seeds themes 0 through 19. No transaction is opened, so each insert commits on its own,
        // and the iTheme key rejects a repeated id.
        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (0, '動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (1, '音楽動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (2, 'アダルト動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (3, 'アニメ動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (4, '健康動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (5, 'プログラミング動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (6, 'IT動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (7, 'オフィス動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (8, '囲碁動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (9, '将棋動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (10, 'サッカー動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (11, '野球動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (12, 'ゲーム動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (13, '占い動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (14, '写真')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (15, 'グラビア')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (16, 'イラスト')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (17, 'アダルトイラスト')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (18, '釣り動画')";
                comm.ExecuteNonQuery();
                comm.CommandText = "INSERT INTO TblTheme (iTheme, tThemeTitle) VALUES (19, 'その他の動画')";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }
    }

    /// <summary>
    ///     MyHistoryテーブルを新規作成します
    /// </summary>
    static void CreateTblMyHistory() {
        // Must come first, because it creates the folder and replaces the relative default in
        // DbPath.
        SetDbPath();
        using (var connection = new SqliteConnection(DbPath)) {
            connection.Open();

            // IF NOT EXISTS turns later runs into a no-op, so no IsTable check is needed. Id
            // autoincrements, so a path can appear in many rows, and PlayCount is 1 when omitted.
            var sql = @"
                CREATE TABLE IF NOT EXISTS TblMyHistory (
                Id INTEGER PRIMARY KEY AUTOINCREMENT,
                tPath TEXT NOT NULL,
                tTitle TEXT,
                PlayedAt TEXT NOT NULL,
                PlayCount INTEGER DEFAULT 1
                );";

            // Dapper's Execute extension runs the statement on the connection opened above.
            connection.Execute(sql);
        }
    }

    /// <summary>
    /// tPath is the key here, so each path keeps one clip, unlike TblMotionClipMulti.
    /// </summary>
    void CreateTblMotionClip() {
        var connectionString = GetConnectionString();

        if (IsTable("TblMotionClip")) return;

        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                comm.CommandText =
                    "CREATE TABLE TblMotionClip" +
                    "(tPath TEXT NOT NULL UNIQUE," +
                    "iOrder INTEGER NOT NULL," +
                    "rPosition REAL NOT NULL," +
                    "rTime REAL NOT NULL,"
                    + "PRIMARY KEY(tPath))";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }
    }

    void CreateTblMotionClipMulti() {
        var connectionString = GetConnectionString();

        if (IsTable("TblMotionClipMulti")) return;

        using (var conn = new SqliteConnection(connectionString)) {
            conn.Open();
            using (var comm = conn.CreateCommand()) {
                // There is no key or UNIQUE constraint, so any number of rows may share a tPath.
                comm.CommandText =
                    "CREATE TABLE TblMotionClipMulti" +
                    "(tPath TEXT NOT NULL," +
                    "iOrder INTEGER NOT NULL," +
                    "rPosition REAL NOT NULL," +
                    "rTime REAL NOT NULL)";
                comm.ExecuteNonQuery();
            }

            conn.Close();
        }
    }
}
