/*
 * Wraps the local SQLite file in static helpers. Each query helper opens its own connection, runs
 * one command with named parameters and disposes both before returning. MigrateSchemaToLatest
 * reads the file's user_version, creates both tables when it is below 1, then stamps
 * SCHEMA_VERSION. The stats columns come from GameStats.COLUMNS.All, so that list and the table
 * must stay in step. Delete first clears pooled connections, which can keep the file open, and
 * then removes the file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

/// <summary>
/// The local SQLite database under persistentDataPath: race stats ("stats") and logged events ("events").
/// MigrateSchemaToLatest brings an older file up to the current schema version.
/// </summary>
public class Database
{
	const string FILE_NAME = "game.db";
	const int SCHEMA_VERSION = 1;

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
	}

	static SqliteConnection Open()
	{
		SqliteConnection connection = new SqliteConnection("Data Source=" + FilePath);
		connection.Open();
		return connection;
	}

	static SqliteCommand Command(SqliteConnection connection, string sql, Dictionary<string, object> parameters)
	{
		SqliteCommand command = connection.CreateCommand();
		command.CommandText = sql;
		if (parameters != null)
		{
			foreach (KeyValuePair<string, object> p in parameters)
				command.Parameters.AddWithValue(p.Key, p.Value ?? System.DBNull.Value);
		}
		return command;
	}

	public static void MigrateSchemaToLatest()
	{
		// A new database file reports user_version 0, so it gets both tables.
		int version = System.Convert.ToInt32(ExecuteScalar("PRAGMA user_version"));
		if (version < 1)
		{
			// IF NOT EXISTS leaves an existing stats table as it is, even when its columns no
			// longer match the list.
			ExecuteNonQuery("CREATE TABLE IF NOT EXISTS stats (id INTEGER PRIMARY KEY AUTOINCREMENT, timestamp DATETIME DEFAULT CURRENT_TIMESTAMP, " + string.Join(", ", GameStats.COLUMNS.All) + ")");
			ExecuteNonQuery("CREATE TABLE IF NOT EXISTS events (id INTEGER PRIMARY KEY AUTOINCREMENT, timestamp DATETIME DEFAULT CURRENT_TIMESTAMP, event_type TEXT, event_data TEXT, player_character TEXT, player_name TEXT, player_trophies INTEGER, player_coins INTEGER, player_gems INTEGER, time_in_game INTEGER, current_level_number INTEGER)");
		}
		ExecuteNonQuery("PRAGMA user_version = " + SCHEMA_VERSION);
	}

	public static object ExecuteScalar(string sql)
	{
		return ExecuteScalar(sql, null);
	}

	public static object ExecuteScalar(string sql, Dictionary<string, object> parameters)
	{
		using (SqliteConnection connection = Open())
		using (SqliteCommand command = Command(connection, sql, parameters))
		{
			// This is the first column of the first row, or null when the query returns no rows.
			return command.ExecuteScalar();
		}
	}

	public static int ExecuteNonQuery(string sql)
	{
		return ExecuteNonQuery(sql, null);
	}

	public static int ExecuteNonQuery(string sql, Dictionary<string, object> parameters)
	{
		using (SqliteConnection connection = Open())
		using (SqliteCommand command = Command(connection, sql, parameters))
		{
			return command.ExecuteNonQuery();
		}
	}

	// Every row, as column name to value.
	public static List<Dictionary<string, object>> Query(string sql)
	{
		List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
		using (SqliteConnection connection = Open())
		using (SqliteCommand command = Command(connection, sql, null))
		using (SqliteDataReader reader = command.ExecuteReader())
		{
			while (reader.Read())
			{
				Dictionary<string, object> row = new Dictionary<string, object>();
				for (int i = 0; i < reader.FieldCount; i++)
					row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
				rows.Add(row);
			}
		}
		return rows;
	}

	public static void Delete()
	{
		SqliteConnection.ClearAllPools();
		if (File.Exists(FilePath))
			File.Delete(FilePath);
	}
}
