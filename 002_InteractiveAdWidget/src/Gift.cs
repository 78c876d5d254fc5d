using System;
using System.Collections.Generic;

/// <summary>
/// A gift waiting on the game server for the player: energy a friend sent, or a friend's request for
/// energy that the player can answer.
/// </summary>
public class Gift
{
	public string FacebookId;
	public string Name;
	public bool IsRequest;

	public Gift(IDictionary<string, object> gift)
	{
		FacebookId = Convert.ToString(gift["from"]);
		Name = gift.ContainsKey("name") ? Convert.ToString(gift["name"]) : FacebookId;
		IsRequest = gift.ContainsKey("type") && Convert.ToString(gift["type"]) == "request";
	}

	public string FacebookPicture
	{
		get { return string.Format("https://graph.facebook.com/{0}/picture", FacebookId); }
	}

	public string GiftPrompt
	{
		get { return IsRequest ? "asks you for energy" : "sent you energy"; }
	}
}
