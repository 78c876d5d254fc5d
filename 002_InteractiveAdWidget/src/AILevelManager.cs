using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks the AI racers of a lobby: a character the map's zone allows that no one in the lobby has yet
/// (any character once all are taken), raced under its own name.
/// </summary>
public class AILevelManager
{
	public static PlayerInfo GetAIForMap(string mapName, List<PlayerInfo> lobbyPlayers)
	{
		LevelInfo level = Util.FirstOrDefault(ZoneManager.AllLevels, l => l.MapName == mapName);
		int zone = level != null ? level.Zone.Number : 1;
		List<Character> all = CharacterManager.AllCharacters;
		List<Character> free = Util.FilterList(all, c => c.DefaultLevel <= zone && Util.FirstOrDefault(lobbyPlayers, p => p.m_sCharacterName == c.Name) == null);
		Character character = free.Count > 0 ? free[Random.Range(0, free.Count)] : all[Random.Range(0, all.Count)];
		PlayerInfo ai = new PlayerInfo();
		ai.m_sCharacterName = character.Name;
		ai.m_sPlayerName = character.Name;
		ai.isAIPlayer = true;
		return ai;
	}
}
