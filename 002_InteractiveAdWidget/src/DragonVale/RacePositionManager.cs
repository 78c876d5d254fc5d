using System.Collections.Generic;
using UnityEngine;

namespace DragonVale.Constants
{
	/// <summary>
	/// Holds the racers, the player first. While the player races it ranks the player by distance along
	/// the track and shows that place; once the finish is shown it starts the result and the fireworks.
	/// </summary>
	public class RacePositionManager : MonoBehaviour
	{
		public List<GameObject> Players = new List<GameObject>();

		void Update()
		{
			GameControllerScript game = GameControllerScript.instance;
			if (game == null || !game.hasRaceStarted)
				return;
			if (!game.isGameOver)
			{
				int place = 1;
				for (int i = 1; i < Players.Count; i++)
				{
					if (Players[i].transform.position.x > Players[0].transform.position.x)
						place++;
				}
				game.PlayerPosition = place;
				GUIManager.instance.m_PositionLabel.text = place + "/" + Players.Count;
			}
			else if (game.ShowFinish)
			{
				game.ShowFireworks();
			}
		}
	}
}
