/*
 * Stores one currency spending as an "AppEvent" row of the events table, with the whole purchase
 * packed into a single colon-separated text field.
 */
using System.Collections.Generic;

/// <summary>
/// Records a spending of currency in the local "events" table.
/// </summary>
public class AppEvent
{
	public static void SaveEvent(string currencyType, int currencyAmount, string itemType, int itemAmount, int timestamp, string itemDetails)
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		values.Add("@timestamp", timestamp);
		values.Add("@data", string.Format("{0}:{1}:{2}:{3}:{4}", currencyType, currencyAmount, itemType, itemAmount, itemDetails));
		// The timestamp is read as Unix seconds, and the player columns of the row are left NULL.
		Database.ExecuteNonQuery("INSERT INTO events (timestamp, event_type, event_data) VALUES (datetime(@timestamp, 'unixepoch'), 'AppEvent', @data)", values);
	}
}
