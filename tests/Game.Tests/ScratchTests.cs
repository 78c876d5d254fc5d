using System;
using UnityEngine;
using Xunit;

public class ScratchTests
{
	[Fact]
	public void Dump()
	{
		Play.Game(Play.Fresh(), "MainMenu");
		foreach (string c in "tap m_TestRunButton;wait 1.8;wait 0.4;wait 0.4;wait 0.4;wait 2.3;touch;wait 0.2;wait 0.2;wait 0.2;wait 0.2;wait 0.2;wait 0.2;wait 2".Split(';'))
		{
			Program.Command(c);
			PlayerController p = GameManager.Instance.m_IngameHumanPlayer;
			if (p != null) Console.WriteLine("CMD " + c + " t=" + Time.time + " " + p.transform.position + " speed " + p.GetComponent<PlatformControllerBase>().GetSpeed() + " rank " + p.m_iPlayerCurrentRank);
		}
	}
}
