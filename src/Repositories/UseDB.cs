/*
 * Reads and writes the app's SQLite database under the user's AppData folder: themes, playlists,
 * the photo rows in each playlist, favorite levels in TblHearts and play history in TblMyHistory.
 * Every method that touches the database calls SetDbPath first, which rebuilds DbPath and creates
 * the folder. It then opens a short-lived connection and mostly runs Dapper commands with named
 * parameters. Playlists and their photos are linked only by the playlist's tRegisterDateTime
 * string, so deleting, cutting or copying a playlist comes down to which rows carry that key. The
 * photo readers also look up each entry's favorite level and turn it into a star string for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Dapper;
using System.Windows;
using EvvaRo.Models;
using EvvaRo.Repositories;
using EvvaRo.Utilities;

namespace EvvaRo.Repositories
{
	public partial class UseDB
	{
		/// <summary>
		/// SetDbPath overwrites this before every connection in this file, so the initial value is
		/// never used to open one.
		/// </summary>
		public static string DbPath = @"Data Source=T_Player_MVVM.db";
		public static void UpdatePlaylistTitle(string tRegisterDateTime, string inputText)
		{
			SetDbPath();
			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				// SQL コマンドを定義
				string sql = @"UPDATE TblPlaylists SET tPlaylistTitle = @tPlaylistTitle WHERE tRegisterDateTime = @tRegisterDateTime;";
				// Rows are matched by the playlist's timestamp key; an unknown key updates nothing
				// and raises no error.
				Dapper.SqlMapper.Execute(connection, sql, new { tPlaylistTitle = inputText, tRegisterDateTime });
			}
		}

		public static ObservableCollection<TblPhotos> LoadThemeAllPhotos(TblTheme theme)
		{
			SetDbPath();
			using (var connection = new SqliteConnection(DbPath))
			{
				// The query joins the theme's playlists to their photos through the shared
				// tRegisterDateTime key, so photos from every playlist in the theme come back in
				// one list ordered by tTitle; theme.iTheme is an int, so concatenating it adds
				// only digits.
				connection.Open();

				// 修正済みのSQLクエリ
				var sql = @"select TblPhotos.* from TblPlaylists inner join TblPhotos on TblPlaylists.tRegisterDateTime = TblPhotos.tRegisterDateTime where iTheme = " + theme.iTheme + @" order by tTitle;
";

				// Dapper を使用してデータを直接 TblPhotos にマッピング
				var dbPhotos = connection.Query<TblPhotos>(sql).ToList();

				// iFavoriteStars を ComboBox に表示できる形式に変換
				foreach (var photo in dbPhotos)
				{
					// Each photo costs one more query through GetDBFavoriteLevel; a level of 3
					// gives FavoriteStars "★★★", and 0 gives an empty string.
					int star = GetDBFavoriteLevel(photo.tPath);
					photo.FavoriteLevel = star;
					photo.FavoriteStars = new string('★', star);
				}

				// ObservableCollection に変換して返す
				return new ObservableCollection<TblPhotos>(dbPhotos);
			}
		}


		/// <summary>
		/// Asks for confirmation first; on Yes the whole TblTheme table is dropped, losing every
		/// theme row, and CreateTblTheme is then run to make the table again.
		/// </summary>
		public static void RecoverThemeDB()
		{
			var result = MessageBox.Show("本当に回復しますか？", "確認", MessageBoxButton.YesNo);

			if (result == MessageBoxResult.Yes)
			{
				SetDbPath();
				using (var connection = new SqliteConnection(DbPath))
				{
					connection.Open();

					// テーブル削除の SQL コマンドを定義
					string sql = @"DROP TABLE IF EXISTS TblTheme;";
					Dapper.SqlMapper.Execute(connection, sql);

					var createDB = new CreateDB();
					createDB.CreateTblTheme();
				}
			}
		}
		public static void DeleteThemeFromDB(TblTheme theme)
		{
			// A null theme returns before any dialog is shown.
			if (theme == null)
				return;

			var result = MessageBox.Show("本当に削除しますか？", "確認", MessageBoxButton.YesNo);

			if (result == MessageBoxResult.Yes)
			{
				SetDbPath();
				using (var connection = new SqliteConnection(DbPath))
				{
					connection.Open();

					// SQL コマンドを定義
					string sql = @"DELETE FROM TblTheme WHERE iTheme = @iTheme";
					// Only the theme row is deleted; playlists with this iTheme stay in
					// TblPlaylists.
					Dapper.SqlMapper.Execute(connection, sql, new { iTheme = theme.iTheme });
				}
			}
		}

		// TblPhotos に新しいレコードを挿入するメソッド
		public static void InsertPhotoToPlaylist(string tRegisterDateTime, int iTheme, int iOrder, TblPhotos photo)
		{
			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				GetMaxOrderInPlaylist(tRegisterDateTime);

				// The caller's photo object is changed here, so afterwards its iOrder matches the
				// stored row.
				photo.iOrder = iOrder;

				// SQL コマンドを定義
				string sql = @"INSERT INTO TblPhotos (tRegisterDateTime, tPath, tTitle, iOrder, iColorA, iColorR, iColorG, iColorB) VALUES (@tRegisterDateTime, @tPath, @tTitle, @iOrder, @iColorA, @iColorR, @iColorG, @iColorB)";

				// The row takes its key from the tRegisterDateTime argument, not from
				// photo.tRegisterDateTime, and that is how a photo is attached to a given
				// playlist; the color columns always get the same fixed values.
				Dapper.SqlMapper.Execute(connection, sql, new
				{
					tRegisterDateTime,
					photo.tPath,
					photo.tTitle,
					photo.iOrder,
					iColorA = 255,
					iColorR = 0,
					iColorG = 0,
					iColorB = 0
				});
			}
		}

		public static List<TblPhotos> PhotosReadFromPlaylist(string playlistDateTime)
		{
			return PhotosReadFromDB(playlistDateTime).ToList();
		}
		/// <summary>
		/// Returns 0 for an empty playlist or when no order is above 0; orders 0, 2 and 1 give 2.
		/// </summary>
		public static int GetMaxOrderInPlaylist(string playlistDateTime)
		{
			int max = 0;
			foreach (var item in PhotosReadFromDB(playlistDateTime))
			{
				if (max < item.iOrder)
				{
					max = item.iOrder;
				}
			}
			return max;
		}

		/// <summary>
		/// Matching on both the path and the playlist key removes the file from this playlist only;
		/// the same path in other playlists is kept.
		/// </summary>
		public static void DeletePhoto(TblPhotos photo)
		{
			SetDbPath();
			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();
				// SQL コマンドを定義
				string deleteSql = @"DELETE FROM TblPhotos WHERE tPath = @tPath AND tRegisterDateTime = @tRegisterDateTime";

				// 指定の tPath を持つレコードを削除
				Dapper.SqlMapper.Execute(connection, deleteSql, new { photo.tPath, photo.tRegisterDateTime });
			}
		}

		public static void InsertPhoto(TblPhotos photo)
		{
			SetDbPath();
			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				// Any incoming title is replaced by the file name without its extension, so a path
				// ending in clip.mp4 is stored with the title clip.
				photo.tTitle = Path.GetFileNameWithoutExtension(photo.tPath);

				// SQL コマンドを定義
				string insertSql = @" INSERT INTO TblPhotos (tRegisterDateTime, tPath, tTitle, iOrder, iColorA, iColorR, iColorG, iColorB)  VALUES (@tRegisterDateTime, @tPath, @tTitle, @iOrder, @iColorA, @iColorR, @iColorG, @iColorB)";

				// Dapper の Execute メソッドを使用してINSERT を実行
				Dapper.SqlMapper.Execute(connection, insertSql, photo);
			}
		}

		/// <summary>
		/// Only the playlist row is removed, and its TblPhotos rows stay under the same key, so a
		/// later paste can still read them by that key.
		/// </summary>
		public static void CutPlaylist(string tRegisterDateTime)
		{
			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				// tPlaylist の行を削除する SQL を記述
				string updatePlaylistSql = @"DELETE FROM TblPlaylists WHERE tRegisterDateTime = @tRegisterDateTime;";

				Dapper.SqlMapper.Execute(connection, updatePlaylistSql, new { tRegisterDateTime });

			}

		}
		/// <summary>
		/// Unlike CutPlaylist, this also removes the playlist's photo rows, before the playlist row
		/// itself.
		/// </summary>
		public static void DeletePlaylist(string tRegisterDateTime)
		{
			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				// tPhoto に属しているレコードを削除する SQL コマンド
				string deletePhotosSql = @"
		DELETE FROM TblPhotos 
		WHERE tRegisterDateTime = @tRegisterDateTime;
	";

				// tPlaylist の行を削除する SQL コマンド
				string deletePlaylistSql = @"
		DELETE FROM TblPlaylists 
		WHERE tRegisterDateTime = @tRegisterDateTime;
	";

				// Dapper の Execute メソッドを使用して削除を実行
				Dapper.SqlMapper.Execute(connection, deletePhotosSql, new { tRegisterDateTime });
				Dapper.SqlMapper.Execute(connection, deletePlaylistSql, new { tRegisterDateTime });
			}

		}

		/// <summary>
		/// The fields are written from the object as they are; tRegisterDateTime is the value that
		/// photos are later stored under to belong to this playlist.
		/// </summary>
		public static void InsertPlaylist(TblPlaylists playlist)
		{
			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				// SQL コマンドを定義
				string insertSql = @" INSERT INTO TblPlaylists (tRegisterDateTime, iTheme, tPlaylistPath, tPlaylistTitle, iPlaylistHeart, iOrder, iColorA, iColorR, iColorG, iColorB)  VALUES (@tRegisterDateTime, @iTheme, @tPlaylistPath, @tPlaylistTitle, @iPlaylistHeart, @iOrder, @iColorA, @iColorR, @iColorG, @iColorB)";

				// Dapper の Execute メソッドを使用してINSERT を実行
				Dapper.SqlMapper.Execute(connection, insertSql, new
				{
					playlist.tRegisterDateTime,
					playlist.iTheme,
					playlist.tPlaylistPath,
					playlist.tPlaylistTitle,
					playlist.iPlaylistHeart,
					playlist.iOrder,
					playlist.iColorA,
					playlist.iColorR,
					playlist.iColorG,
					playlist.iColorB
				});
			}

		}



		/// <summary>
		/// Quotes become underscores, and the result then passes through ファイル名の身体検査.身体検査後のファイル名.
		/// GetDBFavoriteLevel applies the same steps, so both methods use the same key for a given
		/// path.
		/// </summary>
		public static void SetDBFavoriteLevel(string videoPath, int level)
		{
			// シングルクォーテーションをアンダースコアに置き換える
			videoPath = videoPath.Replace("'", "_");
			// ダブルクォーテーションをアンダースコアに置き換える
			videoPath = videoPath.Replace("\"", "_");

			videoPath = ファイル名の身体検査.身体検査後のファイル名(videoPath);

			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();
				// INSERT OR REPLACE lets a repeated call for the same path replace the earlier row
				// when the table's key covers tPath.
				var sql = $"INSERT OR REPLACE INTO TblHearts( tPath, iHeart) VALUES ( @tPath, @iHeart);";
				Dapper.SqlMapper.Execute(connection, sql, new { tPath = videoPath, iHeart = level });
			}
		}
		/// <summary>
		/// Returns the iHeart of the first matching row, or 0 when the path has never been rated.
		/// </summary>
		public static int GetDBFavoriteLevel(string videoPath)
		{
			// シングルクォーテーションをアンダースコアに置き換える
			videoPath = videoPath.Replace("'", "_");
			// ダブルクォーテーションをアンダースコアに置き換える
			videoPath = videoPath.Replace("\"", "_");

			videoPath = ファイル名の身体検査.身体検査後のファイル名(videoPath);

			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();
				var sql = "SELECT * FROM TblHearts WHERE tPath = @tPath;";
				var hearts = connection.Query<TblHearts>(sql, new { tPath = videoPath }).ToList();

				if (hearts.Count > 0)
					return hearts[0].iHeart;
				else
					return 0;
			}
		}

		/// <summary>
		/// Recomputed on every call; Directory.CreateDirectory does nothing when the folder already
		/// exists, so repeating it costs only the path work.
		/// </summary>
		static void SetDbPath()
		{
			// ユーザーの AppData フォルダを取得
			string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

			// アプリ用フォルダのパスを作成
			string folderPath = System.IO.Path.Combine(appDataPath, "TalbeDex", "T_Player_MVVM");

			// フォルダが存在しない場合は作成
			Directory.CreateDirectory(folderPath);

			// DataBase ファイルのパスを作成
			string filePath = System.IO.Path.Combine(folderPath, "T_Player_MVVM.db");

			DbPath = "Data Source=" + filePath;
		}

		/// <summary>
		/// There is one history row per tPath: a first play inserts PlayCount 1, and each later
		/// play adds one and refreshes PlayedAt, so a path played 4 times goes to 5.
		/// </summary>
		public static void SaveHistory(TblPhotos photo)
		{
			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();
				// 既存の履歴を tPath で検索
				var existingHistory = connection.QueryFirstOrDefault<TblMyHistoryModel>(
					"SELECT * FROM TblMyHistory WHERE tPath = @tPath",
					new { photo.tPath });

				if (existingHistory != null)
				{
					// tPath が存在している場合は PlayCount をカウントアップ
					existingHistory.PlayCount += 1;
					existingHistory.PlayedAt = DateTime.Now;  // 再生時刻を更新

					connection.Execute(
						"UPDATE TblMyHistory SET PlayedAt = @PlayedAt, PlayCount = @PlayCount WHERE tPath = @tPath",
						existingHistory);
				}
				else
				{
					// tPath が存在しない場合は新規レコードを作成
					var newHistory = new TblMyHistoryModel
					{
						tPath = photo.tPath,
						tTitle = photo.tTitle,
						PlayedAt = DateTime.Now,
						PlayCount = 1
					};

					connection.Execute(
						"INSERT INTO TblMyHistory (tPath, tTitle, PlayedAt, PlayCount) VALUES (@tPath, @tTitle, @PlayedAt, @PlayCount)",
						newHistory);
				}
			}
		}

		/// <summary>
		/// Returns up to 100 rows, most-played first; LoadHistory returns the same shape ordered by
		/// last play time instead.
		/// </summary>
		public static ObservableCollection<TblMyHistoryModel> LoadHistoryTOP100()
		{
			ObservableCollection<TblMyHistoryModel> tblPlayPaths = new ObservableCollection<TblMyHistoryModel>();

			SetDbPath();
			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				var tTblMyHistory = connection.Query<TblMyHistoryModel>("SELECT * FROM TblMyHistory ORDER BY PlayCount DESC LIMIT 100;");
				tblPlayPaths.Clear();
				foreach (TblMyHistoryModel doc in tTblMyHistory)
				{
					tblPlayPaths.Add(doc);
				}
				return tblPlayPaths;
			}
		}


		public static ObservableCollection<TblMyHistoryModel> LoadHistory()
		{
			ObservableCollection<TblMyHistoryModel> tblPlayPaths = new ObservableCollection<TblMyHistoryModel>();

			SetDbPath();
			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				var tTblMyHistory = connection.Query<TblMyHistoryModel>("SELECT * FROM TblMyHistory ORDER BY PlayedAt DESC LIMIT 100;");
				tblPlayPaths.Clear();
				foreach (TblMyHistoryModel doc in tTblMyHistory)
				{
					tblPlayPaths.Add(doc);
				}
				return tblPlayPaths;
			}
		}

		/// <summary>
		/// INSERT OR REPLACE per theme updates the titles of existing ids and adds new ones; themes
		/// no longer in the collection are not deleted from the table.
		/// </summary>
		public static void ThemesWriteToDB(ObservableCollection<TblTheme> tblThemes)
		{
			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				foreach (var theme in tblThemes)
				{
					// Dapper のExecute メソッドを使用して、DB のキー重複時は更新を行う。
					var sql = $"INSERT OR REPLACE INTO TblTheme( iTheme, tThemeTitle) VALUES ( @iTheme, @tThemeTitle);";
					Dapper.SqlMapper.Execute(connection, sql, new { theme.iTheme, theme.tThemeTitle });
				}
			}
		}
		public static ObservableCollection<TblTheme> ThemesReadFromDB()
		{
			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				var sql = $"SELECT * FROM TblTheme;";
				return new ObservableCollection<TblTheme>(connection.Query<TblTheme>(sql).ToList());
			}
		}
		public static ObservableCollection<TblPlaylists> PlaylistsReadFromDB(int iTheme)
		{
			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();

				// iTheme is an int, so concatenation adds only digits; playlists come back sorted
				// by title, the same order the view model restores after its edits.
				var sql = $"SELECT * FROM TblPlaylists WHERE iTheme = " + iTheme + " ORDER BY tPlaylistTitle;";
				return new ObservableCollection<TblPlaylists>(connection.Query<TblPlaylists>(sql).ToList());
			}
		}

		public static ObservableCollection<TblPhotos> PhotosReadFromDB(string tRegisterDateTime)
		{
			SetDbPath();

			using (var connection = new SqliteConnection(DbPath))
			{
				connection.Open();
				// A parameterized lookup of one playlist's photos in iOrder order; the star
				// conversion below works the same way as in LoadThemeAllPhotos.
				var sql = "SELECT * FROM TblPhotos WHERE tRegisterDateTime = @tRegisterDateTime ORDER BY iOrder;";

				// Dapper を使用してデータを直接 TblPhotos にマッピング
				var dbPhotos = connection.Query<TblPhotos>(sql, new { tRegisterDateTime }).ToList();

				// iFavoriteStars を ComboBox に表示できる形式に変換
				foreach (var photo in dbPhotos)
				{
					int star = GetDBFavoriteLevel(photo.tPath);
					photo.FavoriteLevel = star;
					photo.FavoriteStars = new string('★', star);
				}
				// ObservableCollection に変換して返す
				return new ObservableCollection<TblPhotos>(dbPhotos);
			}
		}
		public static void 全テーブルの作成()
		{
			new CreateDB().CreateDataBase();
		}
	}
}
