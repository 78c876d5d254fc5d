/*
 * Writes analytics events as rows in the local events table through Database.ExecuteNonQuery.
 * Every row carries the same player snapshot: character, name, trophies, coins, gems, level number
 * and seconds since the game last gained focus. The event type follows, with event data in the
 * two-argument form. The SQL is built by string formatting, and text values are escaped by
 * doubling single quotes.
 */
using System;
using UnityEngine;
public class EventManager
{
    static readonly string TABLE_NAME = "events";
    /// <summary>
    /// The column list and the value list below use the same order, so each value lands in its
    /// column; changing one needs the same change in the other.
    /// </summary>
    static string INSERT_STMT_STD_COLUMNS
    {
        get
        {
            return string.Format("{0},{1},{2},{3},{4},{5},{6}",
                EventManager.COLUMNS.player_character, EventManager.COLUMNS.player_name, EventManager.COLUMNS.player_trophies, EventManager.COLUMNS.player_coins, EventManager.COLUMNS.player_gems, EventManager.COLUMNS.current_level_number, EventManager.COLUMNS.time_in_game);
        }
    }

    static string INSERT_STMT_STD_COLUMN_VALUES
    {
        get
        {
            // The two text values are quoted and escaped; the numeric values are written bare.
            return string.Format("'{0}','{1}',{2},{3},{4},{5},{6}", 
                EscapeSqlText(PlayerProfile.CurrentCharacterName), 
                EscapeSqlText(PlayerProfile.PlayerName), 
                    PlayerProfile.CurrentTrophies, 
                PlayerProfile.Coins, 
                PlayerProfile.CurrentGems, 
                ZoneManager.CurrentLevelNumber,
                Convert.ToInt64((DateTime.Now - GameManager.LAST_ON_FOCUS_TIMESTAMP).TotalSeconds)
                );
        }
    }

    /// <summary>
    /// Doubling a quote is how SQL puts a quote inside a string literal, e.g. O'Neil becomes
    /// O''Neil. A null stays null, and string.Format writes it as empty, so that column gets ''.
    /// </summary>
    static string EscapeSqlText(string value)
    {
        return null == value ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Logs the event.
    /// </summary>
    /// <param name="eventType">Event type.</param>
    public static void LogEvent(string eventType)
    {
        // Just a simple event type
        Database.ExecuteNonQuery(string.Format("INSERT INTO {0} ({1},{2}) VALUES ({3},'{4}')", 
            TABLE_NAME, INSERT_STMT_STD_COLUMNS, EventManager.COLUMNS.event_type, INSERT_STMT_STD_COLUMN_VALUES, EscapeSqlText(eventType)));
    }

    /// <summary>
    /// Logs the event.
    /// </summary>
    /// <param name="eventType">Event type.</param>
    public static void LogEvent(string eventType, string eventData)
    {
        // Same as the one-argument form, plus the event_data column and its quoted value placed
        // after event_type.
        Database.ExecuteNonQuery(string.Format("INSERT INTO {0} ({1},{2},{3}) VALUES ({4},'{5}','{6}')", 
            TABLE_NAME, INSERT_STMT_STD_COLUMNS, EventManager.COLUMNS.event_type, EventManager.COLUMNS.event_data, INSERT_STMT_STD_COLUMN_VALUES, EscapeSqlText(eventType), EscapeSqlText(eventData)));
    }

    /// <summary>
    /// Names of the events table columns, used to build the statements.
    /// </summary>
    public static class COLUMNS
    {
        public static readonly string id = "id";
        public static readonly string timestamp = "timestamp";
        public static readonly string event_type = "event_type";
        public static readonly string event_data = "event_data";
        public static readonly string player_character = "player_character";
        public static readonly string player_name = "player_name";
        public static readonly string player_trophies = "player_trophies";
        public static readonly string player_coins = "player_coins";
        public static readonly string player_gems = "player_gems";
        public static readonly string time_in_game = "time_in_game";
        public static readonly string current_level_number = "current_level_number";
    }
}
