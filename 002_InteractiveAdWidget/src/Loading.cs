/*
 * Shows the loading background, forces a garbage collection and saves local storage with its hash,
 * then starts an async scene load and yields until it finishes.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour 
{
    public BackgroundTextureScript m_Background;
	
    AsyncOperation m_AsyncOperation = null;

	// Use this for initialization
	IEnumerator Start () 
    {
        m_Background.ShowLoading();

        System.GC.Collect();

        LocalStorage.Instance.SaveWithHash();

        if (GameManager.Instance.m_GameState == GameState.GamePlay)
        {
            // Unused assets are freed only on the way into gameplay, before the level map loads.
            Resources.UnloadUnusedAssets();

            m_AsyncOperation = Application.LoadLevelAsync(ZoneManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber).MapName);
        }
        else
        {
            m_AsyncOperation = Application.LoadLevelAsync(SceneManager.CurrentScene);
        }


        yield return m_AsyncOperation;
	}
}
