/*
 * Steps through a list of materials on one renderer, one per Next tap, and loads the PlanetSelect
 * scene when the list runs out or Home is tapped.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {

	public MeshRenderer m_OnBoardingTuxture;
	public GameObject m_NextButton;
	public GameObject m_HomeButton;
	public List<Material> m_AndroidListOfTextures;

	List<Material> m_ListOfTextures;

	int m_iCount;

	string m_sPostFix;

	public bool m_bIpad;
	public bool m_bIphone;

	void Start () {

		UIEventListener.Get(m_HomeButton).onClick += HomeButtonClicked;
		UIEventListener.Get(m_NextButton).onClick += NextButtonClicked;
		m_iCount =0;

		// The list needs at least one material, because ScaleBg reads index 0 straight away.
		m_ListOfTextures = m_AndroidListOfTextures;

		ScaleBg();
	}

	void HomeButtonClicked(GameObject go) {
		Application.LoadLevel("PlanetSelect");
	}

	void NextButtonClicked(GameObject go) {

		print("The m_iCount" +m_iCount);
		
		m_iCount ++;

		// With three materials, the taps show the second and third materials, and the third tap
		// loads PlanetSelect.
		if(m_iCount == m_ListOfTextures.Count) {
			Application.LoadLevel("PlanetSelect");
			return;
		}

		m_OnBoardingTuxture.material = m_ListOfTextures[m_iCount];
		ScaleBg();
	}

	void ScaleBg () {

		m_OnBoardingTuxture.material = m_ListOfTextures[m_iCount];
	}


}
