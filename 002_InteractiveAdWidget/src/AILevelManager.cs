using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks the AI racers of a lobby: a character the map's zone allows that no one in the lobby has yet
/// (any such character once the zone's are taken), raced under its own name, which no one in the lobby
/// has either.
/// </summary>
public class AILevelManager
{
	public static PlayerInfo GetAIForMap(string mapName, List<PlayerInfo> lobbyPlayers)
	{
		LevelInfo level = Util.FirstOrDefault(ZoneManager.AllLevels, l => l.MapName == mapName);
		int zone = level != null ? level.Zone.Number : 1;
		List<Character> untaken = Util.FilterList(CharacterManager.AllCharacters, c => Util.FirstOrDefault(lobbyPlayers, p => p.m_sCharacterName == c.Name || p.m_sPlayerName == c.Name) == null);
		List<Character> free = Util.FilterList(untaken, c => c.DefaultLevel <= zone);
		Character character = free.Count > 0 ? free[Random.Range(0, free.Count)] : untaken[Random.Range(0, untaken.Count)];
		PlayerInfo ai = new PlayerInfo();
		ai.m_sCharacterName = character.Name;
		ai.m_sPlayerName = character.Name;
		ai.isAIPlayer = true;
		return ai;
	}
}
