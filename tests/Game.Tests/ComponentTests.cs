/*
 * Tests for standalone game scripts. Each test builds a small scene through Play.Scene, with a
 * setup callback that wires fields and extra objects before the scene runs. It then advances time
 * with Engine.Frame, Engine.Frames or Play.Seconds and checks fields, transforms, sprite names or
 * Messenger broadcasts. The constructor calls Play.Fresh before every test, because xUnit creates
 * a new instance per test, so state does not carry over. Listeners are added before the scene is
 * built so that no broadcast is missed. Two private probe behaviours count message-style calls,
 * and helpers build clip libraries, a delayed coroutine, a missile counter and a prepared reward
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The scripts that stand on their own: each placed in a small scene and run through the frame loop.
/// </summary>
public class ComponentTests
{
	public ComponentTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// Probe platform that counts calls to StartPosition and StartRotation. The trigger test
	/// expects each to be called once, which gives a total of 2.
	/// </summary>
	private class PlatformProbe : MonoBehaviour
	{
		public int m_Calls;
		private void StartPosition() { m_Calls++; }
		private void StartRotation() { m_Calls++; }
	}

	[Fact]
	public void FacebookButtonShowsTheNextActionAndFadesWhileDisabled()
	{
		// The collider is added in setup because disabling the button is expected to switch it
		// off, which stops taps.
		FacebookLoginButton button = Play.Scene<FacebookLoginButton>(b => b.gameObject.AddComponent<BoxCollider>());
		button.IsLoggedIn = true;
		// When logged in, the sprite shows the next action, logout, not the current state.
		Assert.Equal("fb_logout", button.m_ButtonImage.spriteName);
		button.IsEnabled = false;
		Assert.False(button.GetComponent<BoxCollider>().enabled);
		// A disabled button is faded to alpha 0.6, compared to three decimals to absorb float
		// error.
		Assert.Equal(0.6f, button.m_ButtonImage.alpha, 3);
		button.ShowMessage("Connecting facebook...");
		Assert.Equal("Connecting facebook...", button.m_Message.text);
	}

	[Fact]
	public void FriendRowShowsGoldAndGreyStarsForTheFlagsGiven()
	{
		// Three star slots but only two flags: the third slot should keep its empty sprite name,
		// so ShowStars changes only as many slots as flags it is given.
		FriendListItem item = Play.Scene<FriendListItem>(i => Wiring.FillList(i, "m_StarsList", 3));
		item.ShowStars(new bool[] { true, false });
		Assert.Equal("Star", item.m_StarsList[0].spriteName);
		Assert.Equal("star_grey", item.m_StarsList[1].spriteName);
		Assert.Equal(string.Empty, item.m_StarsList[2].spriteName);
	}

	[Fact]
	public void RaceTimerCountsFromTheStartSignal()
	{
		GameTimer timer = Play.Scene<GameTimer>();
		// This second passes before StartTimer, so it must not count: two seconds after the signal
		// the reading is about 2, not 3.
		Play.Seconds(1f);
		Messenger.Broadcast<GameObject>("StartTimer", timer.gameObject);
		Play.Seconds(2f);
		Assert.InRange(timer.GetFloatValueTime(), 1.95f, 2.05f);
		// The snapshot copies the running time into m_fPlayerTime. One second later the player
		// string still formats that stored value, while the live reading has moved on to about 3.
		timer.TakePlayeTimeSnapShot();
		Play.Seconds(1f);
		Assert.Equal(timer.ConvertTimeToString(timer.m_fPlayerTime), timer.GetPlayerTimeString());
		Assert.InRange(timer.GetFloatValueTime(), 2.95f, 3.05f);
	}

	[Fact]
	public void OnboardingPagerShowsEachPageThenLeavesAfterTheLast()
	{
		Tutorial pager = Play.Scene<Tutorial>(t => t.m_AndroidListOfTextures = new List<Material> { new Material(), new Material(), new Material() });
		// One frame lets the pager start and show page 0 before the first check.
		Engine.Frame();
		Assert.Same(pager.m_AndroidListOfTextures[0], pager.m_OnBoardingTuxture.material);
		Program.Command("tap m_NextButton");
		Assert.Same(pager.m_AndroidListOfTextures[1], pager.m_OnBoardingTuxture.material);
		// With three pages, the third tap passes the last page and loads PlanetSelect.
		Program.Command("tap m_NextButton");
		Program.Command("tap m_NextButton");
		Assert.Equal("PlanetSelect", Application.loadedLevelName);
	}

	[Fact]
	public void AngelFliesThenDiesAfterThreeSecondsAndSaysSo()
	{
		GameObject dead = null;
		// The listener is added before the scene exists so the death broadcast cannot be missed.
		Messenger.AddListener<GameObject>("PlayerIsDead", go => dead = go);
		// At speed 60 moving horizontally, one second of frames should carry it about 60 units
		// along x.
		TinyAngel angel = Play.Scene<TinyAngel>(a => { a.m_fSpeed = 60f; a.m_Horizontal = true; });
		Play.Seconds(1f);
		Assert.InRange(angel.transform.position.x, 59f, 61f);
		GameObject body = angel.gameObject;
		// At 3.5 seconds in total the three-second life is over.
		Play.Seconds(2.5f);
		// Unity overloads == so a destroyed object compares equal to null. Assert.Null would see
		// the managed reference and fail, hence the explicit comparison.
		Assert.True(angel == null);
		Assert.Same(body, dead);
	}

	[Fact]
	public void AttributeBarFillsTheFirstSegments()
	{
		StoreUICharacterAttribute bar = Play.Scene<StoreUICharacterAttribute>(b => Wiring.FillList(b, "m_ProgressBarList", 4));
		// With four segments and progress 2, the first two turn green and the last two grey.
		bar.SetProgress(2);
		Assert.Equal(new[] { "bar_fill_green", "bar_fill_green", "bar_fill_grey", "bar_fill_grey" }, bar.m_ProgressBarList.ConvertAll(s => s.spriteName).ToArray());
	}

	[Fact]
	public void JumpPadBroadcastsItsForceOnlyForThePlayer()
	{
		float force = 0f;
		Messenger.AddListener<float>("ApplyJumperJump", f => force = f);
		GameObject player = null;
		Play.Scene<JumpTrigger>(pad =>
		{
			pad.m_fForceFeedBack = 12f;
			pad.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			// The enemy overlaps the pad from the start yet must produce no force. The player
			// starts 100 units away, so the first three frames prove only a player contact counts.
			Play.Object("Enemy", Vector3.zero, typeof(BoxCollider), typeof(Rigidbody)).tag = "Enemy";
			player = Play.Object("Player", new Vector3(100, 0, 0), typeof(BoxCollider), typeof(Rigidbody));
			player.tag = "Player";
		});
		Engine.Frames(3);
		Assert.Equal(0f, force);
		player.transform.position = Vector3.zero;
		Engine.Frames(3);
		// Moving the player onto the pad is expected to broadcast its m_fForceFeedBack of 12.
		Assert.Equal(12f, force);
	}

	[Fact]
	public void LauncherFiresAtThePlayerInItsRayAndChainsTheNextLauncher()
	{
		// The registered prefab is instantiated as "Missile(Clone)", the name Missiles counts.
		Engine.RegisterPrefab("Missile", () => new GameObject("Missile"));
		Play.Scene<MissileLauncher>(launcher =>
		{
			launcher.m_Missile = Engine.Prefab("Missile");
			MissileLauncher next = Play.Object("Next", new Vector3(0, 50, 0)).AddComponent<MissileLauncher>();
			next.m_Missile = launcher.m_Missile;
			// The second launcher is flagged to fire only when chained, so it adds missiles only
			// after the first one fires.
			next.m_bTriggeroneAfterOther = true;
			launcher.m_NextTriggeringObjects = next.gameObject;
			// The player at (50,0,0) stands in the first launcher's ray; the chained launcher sits
			// 50 units above.
			Play.Object("Player", new Vector3(50, 0, 0), typeof(BoxCollider)).tag = "Player";
		});
		// Nothing is fired by 1.5 seconds; by 2.5 both launchers have fired once (2); by 6.5 each
		// has fired twice (4).
		Play.Seconds(1.5f);
		Assert.Equal(0, Missiles());
		Play.Seconds(1f);
		Assert.Equal(2, Missiles());
		Play.Seconds(4f);
		Assert.Equal(4, Missiles());
	}

	/// <summary>
	/// Counts scene objects carrying the clone name Unity gives instantiated copies of "Missile".
	/// </summary>
	private static int Missiles()
	{
		int count = 0;
		foreach (GameObject go in Engine.SceneObjects())
		{
			if (go.name == "Missile(Clone)")
				count++;
		}
		return count;
	}

	/// <summary>
	/// Builds an animation library holding the two clip names the ship tests read back from
	/// CurrentClip.
	/// </summary>
	private static tk2dSpriteAnimation ShipClips()
	{
		tk2dSpriteAnimation library = Play.Object("ShipClips", Vector3.zero).AddComponent<tk2dSpriteAnimation>();
		library.clips = new tk2dSpriteAnimationClip[] { new tk2dSpriteAnimationClip(), new tk2dSpriteAnimationClip() };
		library.clips[0].name = "SpaceShipHover";
		library.clips[1].name = "SpaceShipHoodClose";
		return library;
	}

	[Fact]
	public void ShipDescendsUntilItTouchesTheGround()
	{
		// The ship starts at y 400 and the ground box, 100 tall at the origin, has its top at y
		// 50.
		SpaceShip ship = Play.Scene<SpaceShip>(s =>
		{
			s.m_bLandingMode = true;
			BoxCollider hull = s.gameObject.AddComponent<BoxCollider>();
			hull.isTrigger = true;
			hull.size = new Vector3(100, 100, 100);
			s.gameObject.AddComponent<Rigidbody>();
			s.gameObject.AddComponent<tk2dSpriteAnimator>().Library = ShipClips();
			s.transform.position = new Vector3(0, 400, 0);
			GameObject ground = Play.Object("Ground", Vector3.zero, typeof(BoxCollider));
			ground.layer = LayerMask.NameToLayer("Ground");
			ground.GetComponent<BoxCollider>().size = new Vector3(2000, 100, 100);
		});
		Play.Seconds(1f);
		Assert.True(ship.m_bLandingMode);
		// After one second the ship is about 150 units lower, at 250, still landing and playing
		// the hover clip.
		Assert.InRange(ship.transform.position.y, 245f, 255f);
		Assert.Equal("SpaceShipHover", ship.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		Play.Seconds(2f);
		// By three seconds it has touched the ground: landing mode ends, its collider is off, and
		// the following second shows it no longer moves.
		Assert.False(ship.m_bLandingMode);
		Assert.False(ship.collider.enabled);
		float landedAt = ship.transform.position.y;
		Play.Seconds(1f);
		Assert.Equal(landedAt, ship.transform.position.y);
	}

	[Fact]
	public void ShipTakesThePlayerAboardRisesAndCompletesTheLevel()
	{
		GameObject completed = null;
		Messenger.AddListener<GameObject>("LevelComplete", go => completed = go);
		GameObject player = null;
		SpaceShip ship = Play.Scene<SpaceShip>(s =>
		{
			// With a take-off time of 1 second and the player overlapping the ship from the start,
			// boarding happens within the first frames.
			s.m_TakeOffTime = 1f;
			s.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			s.gameObject.AddComponent<tk2dSpriteAnimator>().Library = ShipClips();
			player = Play.Object("Player", Vector3.zero, typeof(BoxCollider), typeof(Rigidbody));
			player.tag = "Player";
		});
		Engine.Frames(3);
		// Boarding removes the player object and closes the hood.
		Assert.True(player == null);
		Assert.Equal("SpaceShipHoodClose", ship.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		Play.Seconds(0.5f);
		// Half a second in, the one-second take-off has not finished, so LevelComplete has not
		// been sent.
		Assert.Null(completed);
		Play.Seconds(1f);
		// At 1.5 seconds the ship has risen to about y 300 and has sent LevelComplete with itself
		// as the argument.
		Assert.InRange(ship.transform.position.y, 290f, 310f);
		Assert.Same(ship.gameObject, completed);
	}

	[Fact]
	public void CheckpointIsPassedOnceThePlayerIsBeyondIt()
	{
		LvSectionCheckpoint checkpoint = Play.Scene<LvSectionCheckpoint>(c => c.transform.position = new Vector3(100, 0, 0));
		GameObject player = Play.Object("Player", Vector3.zero);
		// The checkpoint only learns of the player through this broadcast.
		Messenger.Broadcast<GameObject>("PlayerSpawnComplete", player);
		Engine.Frames(2);
		// At x 0 the player is still short of the checkpoint at x 100; at x 150 it is beyond it,
		// so the spawn is marked done.
		Assert.False(checkpoint.m_bSpawnDone);
		player.transform.position = new Vector3(150, 0, 0);
		Engine.Frames(2);
		Assert.True(checkpoint.m_bSpawnDone);
	}

	[Fact]
	public void PodiumSnapsThePlacesToTheirAnchorsWhenShown()
	{
		Podium podium = Play.Scene<Podium>(p =>
		{
			p.Anchor1.position = new Vector3(10, 0, 0);
			p.Anchor2.position = new Vector3(20, 0, 0);
			p.Anchor3.position = new Vector3(30, 0, 0);
			p.Anchor4.position = new Vector3(40, 0, 0);
		});
		// The places are already snapped to their anchors after the scene starts.
		Assert.Equal(new Vector3(10, 0, 0), podium.First.position);
		podium.Fourth.position = new Vector3(0, 99, 0);
		podium.gameObject.SetActive(false);
		// Moving Fourth away and toggling the object shows the snap is repeated each time it is
		// shown again.
		podium.gameObject.SetActive(true);
		Assert.Equal(new Vector3(40, 0, 0), podium.Fourth.position);
	}

	[Fact]
	public void CollectedStarFadesTowardItsScreenTargetAndVanishes()
	{
		// A camera tagged MainCamera is added because the star's target is given in screen
		// coordinates.
		Play.Object("Camera", new Vector3(0, 0, -10), typeof(Camera)).tag = "MainCamera";
		StarAnimation star = Play.Scene<StarAnimation>(s =>
		{
			s.gameObject.AddComponent<tk2dSprite>();
			s.m_vTargetScreenPosition = new Vector3(Screen.width, Screen.height, 0);
			s.m_fEffectSpeed = 30f;
		});
		// One plain frame first, so the star is set up before the trigger is raised.
		Engine.Frame();
		star.m_bTriggerAnimation = true;
		Engine.Frame();
		// One triggered frame lowers alpha to 0.9 and moves the star right, toward the screen
		// corner at (width, height).
		Assert.Equal(0.9f, star.m_Sprite.color.a, 3);
		Assert.True(star.transform.position.x > 0f);
		// Five further frames are enough for the star to finish and be destroyed.
		Engine.Frames(5);
		Assert.True(star == null);
	}

	[Fact]
	public void StripScrollsItsTextureAndEasesBackWhenTurnedOff()
	{
		TextureOffsetting strip = Play.Scene<TextureOffsetting>(s =>
		{
			// At 0.3 per second, one second of scrolling gives an offset of about 0.3.
			s.scrollSpeed = 0.3f;
			s.gameObject.AddComponent<MeshRenderer>();
			s.gameObject.AddComponent<BoxCollider>();
		});
		Play.Seconds(1f);
		Material material = strip.renderer.material;
		Assert.InRange(material.mainTextureOffset.x, 0.29f, 0.31f);
		// TurnOff disables the collider at once, but the texture keeps easing: ten seconds later
		// the offset rests near 0.48.
		strip.TurnOff();
		Assert.False(strip.collider.enabled);
		Play.Seconds(10f);
		Assert.InRange(material.mainTextureOffset.x, 0.47f, 0.49f);
	}

	/// <summary>
	/// Iterators cannot take ref or out parameters, so a one-element array carries the result back
	/// to the test.
	/// </summary>
	private static IEnumerator Later(bool[] done)
	{
		yield return new WaitForSeconds(1f);
		done[0] = true;
	}

	[Fact]
	public void CoroutinerRunsTheWorkThenRemovesItsHost()
	{
		bool[] done = new bool[1];
		Coroutiner.StartCoroutine(Later(done));
		Play.Seconds(0.5f);
		// Halfway through the one-second wait, the host object named Coroutiner still exists; once
		// the work ends it is removed.
		Assert.NotNull(GameObject.Find("Coroutiner"));
		Play.Seconds(1f);
		Assert.True(done[0]);
		Assert.Null(GameObject.Find("Coroutiner"));
	}

	[Fact]
	public void TrailStaysWhereItWasPutAndFades()
	{
		tk2dSpriteAnimator runner = null;
		PlayerTrail trail = Play.Scene<PlayerTrail>(t =>
		{
			t.gameObject.AddComponent<tk2dSprite>();
			runner = Play.Object("Runner", Vector3.zero, typeof(tk2dSprite), typeof(tk2dSpriteAnimator)).GetComponent<tk2dSpriteAnimator>();
			// The runner's sprite id 4 and red colour let the test see what the trail copies from
			// its parent sprite.
			runner.Sprite.spriteId = 4;
			runner.Sprite.color = Color.red;
			t.m_ParentSprite = runner;
		});
		Engine.Frame();
		// After its first frame the trail is inactive and already shows the parent's sprite id.
		Assert.False(trail.gameObject.activeSelf);
		Assert.Equal(4, trail.ThisSprite.spriteId);
		trail.SetPosition(new Vector3(5, 6, 0));
		trail.Activate();
		trail.enabled = true;
		trail.gameObject.SetActive(true);
		Engine.Frames(10);
		// Ten frames later the trail has not followed the runner. Its alpha is down to about 0.35
		// while red stays 1, so the fade changes alpha only.
		Assert.Equal(new Vector3(5, 6, 0), trail.transform.position);
		Assert.InRange(trail.ThisSprite.color.a, 0.33f, 0.37f);
		Assert.Equal(1f, trail.ThisSprite.color.r);
	}

	[Fact]
	public void TriggerResetsItsPlatformsWhenThePlayerPasses()
	{
		PlatformProbe platform = null;
		GameObject player = null;
		Play.Scene<PlatformAnimationTrigger>(t =>
		{
			t.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			platform = Play.Object("Platform", new Vector3(0, 500, 0)).AddComponent<PlatformProbe>();
			t.m_ListOfPlatform.Add(platform.gameObject);
			// The player starts 300 units from the trigger so the first three frames show no
			// calls; moving it onto the trigger resets each listed platform.
			player = Play.Object("Player", new Vector3(300, 0, 0), typeof(BoxCollider), typeof(Rigidbody));
			player.tag = "Player";
		});
		Engine.Frames(3);
		Assert.Equal(0, platform.m_Calls);
		player.transform.position = Vector3.zero;
		Engine.Frames(3);
		Assert.Equal(2, platform.m_Calls);
	}

	[Fact]
	public void CameraSizeIsPickedFromTheScreenHeight()
	{
		CameraSizeControl control = Play.Scene<CameraSizeControl>(c =>
		{
			c.gameObject.AddComponent<Camera>();
			c.gameObject.AddComponent<tk2dCamera>();
		});
		Engine.Frame();
		// The tk2d camera's first resolution override is expected to keep scale 1.
		Assert.Equal(1f, tk2dCamera.Instance.resolutionOverride[0].scale);
		// The orthographic size is half the screen height, so one world unit spans one pixel.
		Assert.Equal(Screen.height / 2f, control.GetComponent<Camera>().orthographicSize);
		Assert.True(control.IsPointInViewPort(new Vector3(100, 100, 0)));
		// (100,100) lies inside the view; (Screen.width, 0) lies on its edge and counts as
		// outside.
		Assert.False(control.IsPointInViewPort(new Vector3(Screen.width, 0, 0)));
	}

	[Fact]
	public void WidgetsAreScaledOnceForTheScreenAgainstTheDeviceBaseSize()
	{
		// GAME_SCREEN sets the screen size the scaler reads; the finally block clears it so later
		// tests see the default screen.
		System.Environment.SetEnvironmentVariable("GAME_SCREEN", "1920x1200");
		try
		{
			ResolutionIndependence scaler = Play.Scene<ResolutionIndependence>(r => r.m_PositionWidgetList[0].position = new Vector3(100, 50, 3));
			// Three frames pass, yet the scale is 1.5 and not 1.5 cubed, so it is applied only
			// once.
			Engine.Frames(3);
			// At 1920x1200 the factor is 1.5: widgets scale to 1.5 in x and y with z left at 1.
			// The position (100,50,3) becomes (150,75,3), with z untouched.
			Assert.Equal(new Vector3(1.5f, 1.5f, 1f), scaler.m_ScalableWidgetList[0].localScale);
			Assert.Equal(new Vector3(150, 75, 3), scaler.m_PositionWidgetList[0].position);
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("GAME_SCREEN", null);
		}
	}

	[Fact]
	public void QuadMeshRepeatsItsTextureOverItsSize()
	{
		// With width 4 the quad spans x from -4 to 4 and y from -1 to 1.
		SharedTest quad = Play.Scene<SharedTest>(q => { q.gameObject.AddComponent<MeshFilter>(); q.width = 4; });
		Engine.Frame();
		Mesh mesh = quad.GetComponent<MeshFilter>().mesh;
		Assert.Equal(new[] { new Vector3(-4, -1, 0), new Vector3(4, -1, 0), new Vector3(-4, 1, 0), new Vector3(4, 1, 0) }, mesh.vertices);
		// The top-right UV (4,1) repeats the texture four times across and once down. The
		// triangles 0,1,2 and 2,1,3 share the edge between vertices 1 and 2.
		Assert.Equal(new Vector2(4, 1), mesh.uv[3]);
		Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, mesh.triangles);
	}

	[Fact]
	public void RotorTurnsAroundItsForwardAxisAtItsSpeedPerSecond()
	{
		RotateScript rotor = Play.Scene<RotateScript>(r => r.m_fMoveSpeed = 1f);
		// Sixty frames make one second at this frame rate. One radian is about 57.3 degrees, so
		// speed 1 turns about one radian per second around z.
		Engine.Frames(60);
		Assert.InRange(rotor.transform.eulerAngles.z, 57f, 57.6f);
	}

	[Fact]
	public void SkyKeepsItsDistanceFromThePlayer()
	{
		GameObject player = null;
		SkyControl sky = Play.Scene<SkyControl>(s =>
		{
			player = Play.Object("Player", Vector3.zero);
			s.m_Player = player.transform;
			s.transform.position = new Vector3(500, 40, 0);
		});
		Engine.Frame();
		// The sky starts 500 units right of the player. After the player moves to (200,90) the sky
		// keeps that x gap at 700 but leaves y at 40, so only x is followed.
		player.transform.position = new Vector3(200, 90, 0);
		Engine.Frame();
		Assert.Equal(new Vector3(700, 40, 0), sky.transform.position);
	}

	[Fact]
	public void FpsCounterShowsTheRateInItsColourBand()
	{
		HUDFPS counter = Play.Scene<HUDFPS>();
		// After 0.6 seconds the counter has sampled at least once and shows 60.00, which falls in
		// the green band.
		Play.Seconds(0.6f);
		Assert.Equal("60.00 FPS", counter.m_FPSLabel.text);
		Assert.Equal(Color.green, counter.m_FPSLabel.material.color);
	}

	[Fact]
	public void DamperCutsMomentumOnceWhileTheListIsOutOfBounds()
	{
		UIScrollView view = null;
		Play.Scene<UIDraggablePanelDamper>(d =>
		{
			view = d.gameObject.AddComponent<UIScrollView>();
			d.gameObject.AddComponent<UIPanel>();
			Play.Object("Row", Vector3.zero, typeof(UISprite)).transform.parent = d.transform;
			// The row at x 2000 lies far outside the panel, so the list is out of bounds.
			d.transform.Find("Row").localPosition = new Vector3(2000, 0, 0);
		});
		Engine.Frame();
		view.currentMomentum = new Vector3(10, 0, 0);
		Engine.Frame();
		// Momentum 10 is halved to 5 on the first frame; the next frame leaves it at 5, so the cut
		// happens only once.
		Assert.Equal(new Vector3(5, 0, 0), view.currentMomentum);
		Engine.Frame();
		Assert.Equal(new Vector3(5, 0, 0), view.currentMomentum);
	}

	[Fact]
	public void LeaderboardRowsAreReadFromTheServerJson()
	{
		object json = SimpleJson.SimpleJson.DeserializeObject("[{\"fbid\":\"42\",\"lv\":3,\"zn\":1,\"bt\":12.5,\"cc\":[1,0,2],\"ts\":99}]");
		List<Leaderboard> rows = Leaderboard.GetLeaderboardFromJson((List<object>)json);
		Assert.Single(rows);
		Assert.Equal(3, rows[0].Level);
		Assert.Equal(12.5, rows[0].BestTime);
		// Each challenge entry maps to a flag; here only the entry equal to 1 gives true, and 0
		// and 2 both give false.
		Assert.Equal(new[] { true, false, false }, rows[0].ChallengesCount);
		// The picture address is built from the fbid field.
		Assert.Equal("https://graph.facebook.com/42/picture", rows[0].FacebookPicture);
	}

	[Fact]
	public void OwnedCharacterPairsReadAndWriteAsNameBarLevel()
	{
		// Characters are stored as "name|level". A string without the separator yields null rather
		// than a pair.
		Tuple<string, int> pair = Tuple<string, int>.GetCharacterFromString("Santa|3");
		Assert.Equal("Santa", pair.First);
		Assert.Equal(3, pair.Second);
		Assert.Equal("Santa|3", pair.ToString());
		Assert.Null(Tuple<string, int>.GetCharacterFromString("Santa"));
	}

	[Fact]
	public void BuildingScrollsDownAndHidesBelowTheScreenUntilReset()
	{
		BuldingMoveScript building = Play.Scene<BuldingMoveScript>(b => b.transform.localPosition = new Vector3(0, -1000, 0));
		Engine.Frames(2);
		// Two frames move the building down twice DEFAULT_GAME_SPEED, so the speed is applied per
		// frame, not per second.
		Assert.Equal(-1000f - 2 * Constants.DEFAULT_GAME_SPEED, building.transform.localPosition.y);
		Play.Seconds(1f);
		Assert.False(building.gameObject.activeSelf);
		// After a second of falling the building is hidden. The reset restores its start height
		// and turns scrolling back on.
		building.ResetBuldingMove();
		Assert.Equal(-1000f, building.transform.localPosition.y);
		Assert.True(building.m_Scrolling);
	}

	[Fact]
	public void SplashShowsTheLoadingBackground()
	{
		// The background is switched off in setup to show that the splash itself turns it on.
		SplashScript splash = Play.Scene<SplashScript>(s => s.m_Background.gameObject.SetActive(false));
		Engine.Frame();
		Assert.True(splash.m_Background.gameObject.activeSelf);
		Assert.Equal("loading", splash.m_Background.m_Background.spriteName);
	}

	[Fact]
	public void PlayerBadgeShowsTheProfileInAGame()
	{
		Run.Saved(Play.Fresh());
		PlayerProfile.PlayerName = "Sam";
		PlayerProfile.CurrentCharacterName = "Santa";
		// A GameManager object is created so the widget finds a running game.
		PlayerInfoWidget badge = Play.Scene<PlayerInfoWidget>(b => new GameObject("GameManager"));
		Engine.Frame();
		Assert.Equal("Sam", badge.m_PlayerName.text);
		Assert.Equal("Santa", badge.m_PlayerCharacter.spriteName);
		Assert.True(badge.m_NetworkBg.transform.localScale.x > 40f);
		// An empty character name leaves the current sprite unchanged, while the name is replaced.
		badge.SetPlayerWidgetInfo("Kim", string.Empty);
		Assert.Equal("Kim", badge.m_PlayerName.text);
		Assert.Equal("Santa", badge.m_PlayerCharacter.spriteName);
	}

	/// <summary>
	/// Stands on the popup's target and counts calls to OnDailyRewardPopupClose, so the tests can
	/// check that closing notifies it exactly once.
	/// </summary>
	private class CloseProbe : MonoBehaviour
	{
		public int m_Calls;
		private void OnDailyRewardPopupClose() { m_Calls++; }
	}

	// The daily reward popup as ZoneSelectionScene shows it: five day slots, the mystery box.
	private DailyRewardsPopupScript RewardsPopup(DailyReward reward)
	{
		Play.Game(Play.Fresh(), "MainMenu");
		DailyRewardsPopupScript popup = Play.Scene<DailyRewardsPopupScript>(p =>
		{
			Wiring.FillList(p, "m_RewardsList", 5);
			for (int i = 0; i < 5; i++)
			{
				// Slots get reward ids 1 to 5 in list order.
				p.m_RewardsList[i].m_RewardId = i + 1;
				p.m_RewardsList[i].gameObject.AddComponent<UIPanel>();
				// ForEach runs at once inside this loop step, so the lambda sees the current i.
				new List<System.Type> { typeof(UIImageButton), typeof(BoxCollider), typeof(TweenScale) }.ForEach(t => p.m_RewardsList[i].m_RewardButton.AddComponent(t));
			}
			new List<System.Type> { typeof(BoxCollider), typeof(TweenScale), typeof(TweenAlpha) }.ForEach(t => p.m_MysteryBox.AddComponent(t));
			p.m_RewardParticle.gameObject.AddComponent<MeshRenderer>();
			// The target carries CloseProbe so the tests can count close calls.
			p.m_Target = new GameObject("ZoneSelectionScene", typeof(CloseProbe));
		});
		// One frame lets the popup start before ShowReward is called.
		Engine.Frame();
		popup.ShowReward(reward);
		return popup;
	}

	[Fact]
	public void DailyRewardLightsTheStreakDayAndPaysItsSlotThenCloses()
	{
		// A streak of two dims and disables day 1, marks day 2 green and keeps the mystery box
		// closed.
		DailyRewardsPopupScript popup = RewardsPopup(new DailyReward { StreakLength = 2, AwardType = "Coin", AwardValue = 500 });
		Assert.False(popup.m_RewardsList[0].m_RewardButton.collider.enabled);
		Assert.Equal(0.5f, popup.m_RewardsList[0].GetComponent<UIPanel>().alpha);
		Assert.Equal("Button_Green", popup.m_RewardsList[1].m_RewardBG.spriteName);
		Assert.False(popup.m_MysteryBox.collider.enabled);
		// Tapping day 2 disables it at once so it cannot be claimed twice.
		Program.Command("tap DailyRewardsPopupScript/m_RewardsList1/m_RewardButton");
		Assert.False(popup.m_RewardsList[1].m_RewardButton.collider.enabled);
		Play.Seconds(2f);
		// Two seconds later the 500 coins are added to the starting 1000, making 1500, the popup
		// is hidden and the target is notified once.
		Assert.Equal(1500, PlayerProfile.Coins);
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(1, popup.m_Target.GetComponent<CloseProbe>().m_Calls);
	}

	[Fact]
	public void MysteryBoxAfterDayFourOpensToItsPrizeAndPaysIt()
	{
		// A streak of five puts the reward in the mystery box rather than a day slot.
		DailyRewardsPopupScript popup = RewardsPopup(new DailyReward { StreakLength = 5, AwardType = "Gems", AwardValue = 30 });
		Program.Command("tap m_MysteryBox");
		Play.Seconds(0.5f);
		Assert.False(popup.m_MysteryBox.activeSelf);
		Assert.Equal("30", popup.m_MysteryRewardCount.text);
		Assert.Equal("01_hanful_of_gems", popup.m_MysteryRewardSprite.spriteName);
		// The 30 gems are added to the starting 20, giving 50, and the box hides to show the
		// prize.
		Assert.Equal(50, PlayerProfile.CurrentGems);
		Play.Seconds(2f);
		Assert.Equal(1, popup.m_Target.GetComponent<CloseProbe>().m_Calls);
	}
}
