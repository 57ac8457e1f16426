/*
 * Builds and runs one chapter's map scene. Markers are laid out along LevelsPath from the current
 * chapter's progress points, and a camera rides the parallel Rail path, sampled at the same
 * fraction CamPercent. Drag, release, touch and click signals move that camera, and snap tweens
 * carry it onto a chosen marker, which is then showcased with its quote. A small state machine,
 * plus mHardLock and mModalLock, decides when input is honoured. Initialize must run before
 * anything else, because it registers the signal listeners, creates the state machine, places
 * markers and then positions the camera; OnDestroy removes those listeners again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MapManager : MonoBehaviour {
	/// <summary>
	/// Vertical lift added to the look-at point above LevelsPath each time the camera is placed
	/// from a path fraction (scrolling, snapping, settling, camera push).
	/// </summary>
	[Range(0f, 5f)]
	public float LookAtPointOffset;
	[Range(0f, 1f)]
	public float CamPercent;
	public bool PreviewLevels;
	public bool PreviewCamera;
	public iTweenPath Rail;
	public GameObject LookAt;
	public iTweenPath LevelsPath;
	public GameObject LevelsContainer;
	public GameObject MapCamera;
	public Transform PerspectiveCanvas;
	/// <summary>
	/// Path length reserved per marker in CalculateLevelDistribution; a path shorter than this
	/// times the marker count makes markers spread over the whole path instead.
	/// </summary>
	public float MaxLevelGap;
	public float LevelMarkerScale;
	/// <summary>
	/// Overwritten to 0.5 by InitializeCamera.
	/// </summary>
	public float TiltSensitivity;
	public float TiltMin;
	public float TiltMax;
	public Color TextColor;
	public Color AltTextColor;

	/// <summary>
	/// Marker the camera is snapping to or showcasing. HideShowcaseLevel clears it, and several
	/// methods (ShowQuote, GetNextLevel, ShowPreGameDialog) dereference it without a check.
	/// </summary>
	private BaseMapMarker mFocusMarker;
	private StateMachine mState;
	private GameObject MapCameraChild;
	private TypeSetter mAuthorQuote;
	private int mArea;
	/// <summary>
	/// Drag tracking in screen pixels along x: CurrentPos follows the finger, TrackerPos trails it
	/// by mTrackerModifier of the gap per drag event, and LastDrag is the last tracker step as a
	/// negated fraction of screen width.
	/// </summary>
	private float LastDrag;
	private float TouchPos;
	private float CurrentPos;
	private float TrackerPos;
	/// <summary>
	/// Fraction of the finger-to-tracker gap closed per drag event; set to 0.2 in Initialize.
	/// </summary>
	private float mTrackerModifier;
	/// <summary>
	/// Path fraction of the last placed marker, used as the right limit for CamPercent.
	/// </summary>
	private float PathRightEdge;
	private SliceCompleteBackgroundEffect mBackground;
	private TweenComp mQuoteRevealComp;
	private TweenSequence SnapSequence;
	private Vector3 mThisDrag;
	/// <summary>
	/// Tilt reading taken when the camera is initialised; it is subtracted in AdjustTilt so the
	/// pose held at that moment counts as neutral.
	/// </summary>
	public Vector3 mTiltOffset;
	/// <summary>
	/// Start values captured when a snap begins, so UpdateCameraSnap can interpolate from them.
	/// </summary>
	private Vector3 CameraSnapFrom;
	private Vector3 LookAtSnapFrom;
	private float CamPercentSnapFrom;
	/// <summary>
	/// Blocks input through DisableInput and HandleTouch. It is set by SettleOnMarker and the
	/// AnimateTo* methods, and cleared by Rest, Showcase and EndSnap.
	/// </summary>
	private bool mHardLock;
	private bool mAnimateToIntro;
	/// <summary>
	/// When set, the drag, touch and click handlers return before doing anything.
	/// </summary>
	private bool mAutomated;
	private MapQuoteController QuoteControl;
	private PlayerMarker mPlayer;
	private BaseMapMarker mLastCurrent;
	private ProgressSequencer mProgressSequence;
	private IntroMarker mLastCompletedSliceMarker;
	/// <summary>
	/// While set, Lock, Resume, Showcase, Settle, Rest, Intro, QuoteReveal and Scrolling do
	/// nothing, so only ModalUnlock leaves the forced Locked state.
	/// </summary>
	private bool mModalLock;
	/// <summary>
	/// Multiplier from screen fraction to path fraction while dragging; Initialize raises it to
	/// 0.4.
	/// </summary>
	private float ScrollSpeed = 0.2f;
	/// <summary>
	/// Share of the marker span's x width the camera may overshoot past either end during a drag.
	/// </summary>
	private float PathPercentOverageAllowance = 0.04f;
	/// <summary>
	/// Markers in placement order, which is path order. Index positions matter to the reveal
	/// stagger, GetNextLevel, GetNextProgressMarker and the progress sequencer, so replacements are
	/// reinserted at the same index.
	/// </summary>
	private List<BaseMapMarker> mLevels = new List<BaseMapMarker>();

	private List<ProgressPoint> mAreaMarkers
	{
		// Reads the chapter selected by Game.Instance.CurrentArea on every access.
		get { return Game.Instance.ChapterList[Game.Instance.CurrentArea].Markers; }
	}

	public SliceCompleteBackgroundEffect Background
	{
		get { return mBackground; }
		set { mBackground = value; }
	}

	public bool DisableInput
	{
		get
		{
			// Rest, Scrolling, Settling and Showcasing accept input; any other listed state, or a
			// hard lock, refuses it.
			return mState.CurrentState == "Locked" || mState.CurrentState == "QuoteReveal" || mState.CurrentState == "Intro" || mHardLock;
		}
	}

	public bool ShowingPlayNextButton { get; set; }

	public ProgressSequencer ProgressSequence
	{
		get { return mProgressSequence; }
	}

	public IntroMarker LastCompletedIntroMarker
	{
		get { return mLastCompletedSliceMarker; }
	}

	public long CurrentLevel
	{
		get
		{
			// -1 when no marker has been recorded as current.
			if (mLastCurrent == null) return -1L;
			return mLastCurrent.Id;
		}
	}

	public bool IsAutomated
	{
		set { mAutomated = value; }
	}

	public BaseMapMarker CurrentFocus
	{
		get { return mFocusMarker; }
	}

	public void Initialize()
	{
		// Registers this instance globally; OnDestroy clears it.
		Game.Instance.CurrentMapManager = this;
		PreviewCamera = false;
		PreviewLevels = false;
		ShowingPlayNextButton = false;
		CamPercent = 0f;

		MapHudController hud = (MapHudController)DialogManager.Instance.GetActiveDialog("MapHUD");
		if (hud != null)
		{
			hud.RefreshColors();
		}

		Signal.AddListener<Vector2, Vector2>(SigType.HoldingDown, HandleDrag, true);
		Signal.AddListener<Vector2>(SigType.Release, HandleRelease, true);
		Signal.AddListener<Vector2>(SigType.TouchDown, HandleTouch, true);
		Signal.AddListener(SigType.RefreshMapScene, HandleMapRefresh, true);
		Signal.AddListener<Vector2>(SigType.Click, HandleClick, true);
		// Listeners are registered before the markers exist, so handlers that walk mLevels simply
		// see an empty list until placement finishes.
		mTrackerModifier = 0.2f;
		Signal.AddListener(SigType.BackButton, HandleBackButtonPress, true);
		ScrollSpeed = 0.4f;

		// The first child carries the Camera; tilt moves this child locally while the parent rides
		// the rail. It must be fetched before InitializeCamera uses it.
		MapCameraChild = MapCamera.transform.GetChild(0).gameObject;
		// The state machine must exist before placement and InitializeCamera, because Rest() and
		// DisableInput read mState.
		StartStateMachine();
		PlaceLevelMarkers();
		InitializeCamera();

		// Only non-null when placement met a goal Progress point, so this check must follow
		// PlaceLevelMarkers.
		if (ProgressSequence != null)
		{
			ProgressSequence.StartSequence();
		}

		QuoteControl = (MapQuoteController)DialogManager.Instance.Show("MapQuoteDialog", null);
		Game.Instance.SetState(GameState.Map);
		Signal.Send<int>(SigType.MapLoaded, mArea);

		float musicFade = 2f;
		MusicManager.Instance.StartMapMusic(musicFade);

		// Copies the UI canvas reference resolution so the world-space map canvas scales the same
		// way as the UI.
		CanvasScaler mapScaler = PerspectiveCanvas.gameObject.GetComponent<CanvasScaler>();
		CanvasScaler uiScaler = DialogManager.Instance.UIParent.GetComponent<CanvasScaler>();
		if (uiScaler != null && mapScaler != null)
		{
			mapScaler.referenceResolution = uiScaler.referenceResolution;
		}
	}

	private void StartStateMachine()
	{
		mState = new StateMachine("Map");
		mState.CreateState("Rest");
		mState.CreateState("Scrolling");
		mState.CreateState("Settling");
		mState.CreateState("Showcasing");
		mState.CreateState("Locked");
		mState.CreateState("QuoteReveal");
		mState.CreateState("Intro");
		mState.Begin("Rest");
	}

	/// <summary>
	/// Places one marker per chapter point, evenly spaced by CalculateLevelDistribution. The order
	/// counter advances only on Level points, so a Progress or Portal point takes the number of the
	/// next level without using it up. For example, [Level, Progress, Level] receive orders 1, 2,
	/// 2.
	/// </summary>
	private void PlaceLevelMarkers()
	{
		Logger.Log("Placing Level Markers", 1, LogTag.Map);
		// In the editor outside play mode nothing is created.
		if (!Application.isPlaying) return;
		if (Game.Instance.ChapterList.Count == 0) return;

		float distribution = CalculateLevelDistribution();
		int order = 1;
		Logger.Log("Marker Count = " + mAreaMarkers.Count.ToString(), 1, LogTag.Map);

		for (int i = 0; i < mAreaMarkers.Count; i++)
		{
			// With distribution 0.05, the fourth point (i = 3) sits at fraction 0.15.
			float percent = distribution * i;
			Vector3 position = iTween.PointOnPath(LevelsPath.GetPath(), percent);
			ProgressPoint point = mAreaMarkers[i];

			if (point.Type == MapMarkerType.Level)
			{
				PlaceLevelMarker(order, point, position, percent);
				order++;
			}
			else if (point.Type == MapMarkerType.Progress)
			{
				// A Progress point whose slice already has a theme is shown as a completed intro
				// marker instead.
				if (Game.Instance.Progress.SliceHasTheme(point.Pie, point.Slice))
				{
					PlaceIntroMarker(point, position, percent);
				}
				else
				{
					PlaceProgressMarker(order, point, position, percent);
				}
			}
			else if (point.Type == MapMarkerType.Portal)
			{
				PlacePortalMarker(order, point, position, percent);
			}
			else if (point.Type == MapMarkerType.Intro)
			{
				PlaceIntroMarker(point, position, percent);
			}
			else if (point.Type == MapMarkerType.Gift)
			{
				PlaceGiftMarker(point, position, percent);
			}

			// Takes the last point's fraction whatever its type; with n points this is
			// distribution × (n − 1).
			if (i == mAreaMarkers.Count - 1)
			{
				PathRightEdge = percent;
			}
		}
	}

	private PortalMarker PlacePortalMarker(int order, ProgressPoint data, Vector3 position, float percent)
	{
		GameObject markerObject = ResourceManager.Create("PortalMarker");
		markerObject.transform.SetParent(gameObject.transform, false);
		markerObject.transform.position = position;
		markerObject.transform.localScale = Vector3.one * LevelMarkerScale;

		PortalMarker marker = markerObject.GetComponent<PortalMarker>();
		marker.Initialize(data, order, percent);
		// Nearer markers (smaller z) draw above farther ones: z = 35 gives 500, z = 30 gives 520.
		marker.DrawOrder = Mathf.RoundToInt(500f + (35f - position.z) * 4f);
		mLevels.Add(marker);
		return marker;
	}

	private ProgressMarker PlaceProgressMarker(int order, ProgressPoint data, Vector3 position, float percent)
	{
		GameObject markerObject = ResourceManager.Create("ProgressMarker");
		markerObject.transform.SetParent(gameObject.transform, false);
		markerObject.transform.position = position;
		markerObject.transform.localScale = Vector3.one * LevelMarkerScale;

		ProgressMarker marker = markerObject.GetComponent<ProgressMarker>();
		marker.Initialize(data, order, percent);
		marker.DrawOrder = Mathf.RoundToInt(500f + (35f - position.z) * 4f);
		mLevels.Add(marker);

		// Only goal points build a ProgressSequencer; each goal placed replaces mProgressSequence,
		// so the last one placed is kept.
		if (data.Goal)
		{
			if (data.Theme != LifeFocusType.None)
			{
				int lastPie = data.Pie;
				int lastSlice = data.Slice;
				// GetLastPieSlice overwrites both outputs, so the theme is read from the slice it
				// reports rather than from this point's own slice.
				Game.Instance.Progress.GetLastPieSlice(data.Pie, data.Slice, out lastPie, out lastSlice);
				data.Theme = Game.Instance.Progress.GetSliceTheme(lastPie, lastSlice);
			}
			mProgressSequence = new ProgressSequencer(data, position, percent, marker.Locked);
		}
		return marker;
	}

	private LevelMarker PlaceLevelMarker(int order, ProgressPoint data, Vector3 position, float percent)
	{
		GameObject markerObject = ResourceManager.Create("LevelMarkerNew");
		markerObject.transform.SetParent(gameObject.transform, false);
		markerObject.transform.position = position;
		markerObject.transform.localScale = Vector3.one * LevelMarkerScale;

		LevelMarker marker = markerObject.GetComponent<LevelMarker>();
		if (marker == null)
		{
			Logger.Log("Error Loading Level Marker.", 4, LogTag.Default);
			return null;
		}

		marker.Initialize(data, order, percent);
		// Only the level matching the player's active level is flagged current.
		marker.IsCurrent = data.Id == Game.Instance.Progress.CurrentActiveLevel;
		marker.SetTheme(Game.Instance.Progress.GetSliceTheme(data.Pie, data.Slice));
		marker.DrawOrder = Mathf.RoundToInt(500f + (35f - position.z) * 4f);

		// Picks one random friend recorded at this level's overall order and shows their large
		// profile picture, when those bytes are present.
		int levelOrder = Game.Instance.GetUltimateLevelOrder(data.Id);
		FacebookFriend[] friends = FacebookManager.Instance.GetFriendsAtHighLevel(levelOrder);
		if (friends != null && friends.Length > 0 && order > 0)
		{
			int friendIndex = UnityEngine.Random.Range(0, friends.Length);
			string sizeKey = PictureSize.large.ToString();
			if (friends[friendIndex].ProfileImagesBytes.ContainsKey(sizeKey))
			{
				// Texture2D.LoadImage replaces the texture's size with that of the decoded image,
				// so 200×200 is only an initial size.
				Texture2D picture = new Texture2D(200, 200);
				picture.LoadImage(friends[friendIndex].ProfileImagesBytes[sizeKey]);
				if (picture != null)
				{
					marker.SetFriendArea(picture);
				}
			}
		}

		mLevels.Add(marker);
		return marker;
	}

	/// <summary>
	/// Intro markers always get order 0 and, unlike the other types, are not scaled by
	/// LevelMarkerScale.
	/// </summary>
	private IntroMarker PlaceIntroMarker(ProgressPoint data, Vector3 position, float percent)
	{
		GameObject markerObject = ResourceManager.Create("IntroMarker");
		markerObject.transform.SetParent(gameObject.transform, false);
		markerObject.transform.position = position;

		IntroMarker marker = markerObject.GetComponent<IntroMarker>();
		if (marker == null)
		{
			Logger.Log("Error Loading Intro Marker.", 3, LogTag.Default);
			return null;
		}

		marker.Initialize(data, 0, percent);
		marker.DrawOrder = Mathf.RoundToInt(500f + (35f - position.z) * 4f);
		mLevels.Add(marker);
		return marker;
	}

	public void PlaceGiftMarker(ProgressPoint data, Vector3 position, float percent)
	{
	}

	/// <summary>
	/// Locks the map before playing. With no sequencer it only logs the marker's data and leaves
	/// the state unchanged.
	/// </summary>
	public void PlayProgressSequence(ProgressMarker marker)
	{
		if (mProgressSequence == null)
		{
			Logger.Log("Progress Sequence is Null", 3, LogTag.Map);
			Logger.Log("Marker Theme: " + marker.Data.Theme + " - Pie: " + marker.Data.Pie + " - Slice: " + marker.Data.Slice + " - Goal: " + marker.Data.Goal.ToString(), 2, LogTag.Map);
			return;
		}

		Logger.Log("Playing Progress Sequence for: Pie-" + mProgressSequence.MarkerData.Pie + "Slice-" + mProgressSequence.MarkerData.Slice, 1, LogTag.Map);
		Lock();
		mProgressSequence.PlaySequence();
	}

	/// <summary>
	/// Captures the current tilt as neutral, aims the child camera, then enters Rest.
	/// </summary>
	private void InitializeCamera()
	{
		Logger.Log("Initializing Map Camera", 1, LogTag.Map);
		mTiltOffset = InputManager.Instance.LastTilt;
		TiltSensitivity = 0.5f;
		MapCameraChild.transform.LookAt(LookAt.transform);
		Rest();
	}

	/// <summary>
	/// Spreads markers over part of the path. For example, path length 100, MaxLevelGap 5 and 10
	/// markers need 50, so usedPortion is 0.5 and each step is 0.05. With path length 40 the need
	/// exceeds the length, usedPortion is 1 and each step is 0.1, which makes the gaps shorter than
	/// MaxLevelGap.
	/// </summary>
	private float CalculateLevelDistribution()
	{
		Logger.Log("Calculating Level Distribution", 1, LogTag.Map);
		float pathLength = iTween.PathLength(LevelsPath.GetPath());
		float neededLength = MaxLevelGap * mAreaMarkers.Count;
		float usedPortion = pathLength < neededLength ? 1f : neededLength / pathLength;
		return usedPortion / mAreaMarkers.Count;
	}

	/// <summary>
	/// Advances the progress sequencer every frame, then applies tilt parallax.
	/// </summary>
	private void Update()
	{
		if (mProgressSequence != null)
		{
			mProgressSequence.Update();
		}
		AdjustTilt();
	}

	private void LateUpdate()
	{
	}

	private void OnDestroy()
	{
		// Mirrors each listener added in Initialize.
		Signal.RemoveListener<Vector2, Vector2>(SigType.HoldingDown, HandleDrag);
		Signal.RemoveListener<Vector2>(SigType.Release, HandleRelease);
		Signal.RemoveListener<Vector2>(SigType.TouchDown, HandleTouch);
		Signal.RemoveListener(SigType.RefreshMapScene, HandleMapRefresh);
		Signal.RemoveListener<Vector2>(SigType.Click, HandleClick);
		Signal.RemoveListener(SigType.BackButton, HandleBackButtonPress);

		if (ProgressSequence != null)
		{
			ProgressSequence.DestroyObjects();
		}
		if (mAuthorQuote != null)
		{
			mAuthorQuote.Terminate();
		}
		Game.Instance.CurrentMapManager = null;
	}

	/// <summary>
	/// Reveals every marker with a start delay growing 0.07 s per index away from the focus, so the
	/// reveal ripples outward. For example, with focus index 3 and delay 0.75, marker 0 starts at
	/// 0.96 s. If the focus id is not found, the ripple starts at index 0. The player's marker
	/// spawns the player avatar from its show callback.
	/// </summary>
	private void ShowLevelMarkers(float time, float delay, bool playerAtCurrent, BaseMapMarker focus)
	{
		int focusIndex = 0;
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mLevels[i].Id == focus.Id)
			{
				focusIndex = i;
				break;
			}
		}

		BaseMapMarker playerMarker = GetMarkerForPlayer(playerAtCurrent);
		for (int i = 0; i < mLevels.Count; i++)
		{
			int distance = Mathf.Abs(focusIndex - i);
			if (playerMarker != null && playerMarker.Id != -1L && playerMarker.Id == mLevels[i].Id)
			{
				mLevels[i].Show(time, delay + distance * 0.07f, () => ShowPlayer(playerAtCurrent));
			}
			else
			{
				mLevels[i].Show(time, delay + distance * 0.07f, null);
			}
		}
	}

	/// <summary>
	/// Rebuilds the player avatar above the resolved marker, destroying any previous one. With
	/// playerAtCurrent false, the target is the last marker and the current marker is also passed
	/// to PlaceAboveMarker. The chapter special offer opens after placement only when ShowOnLoad
	/// allows it, and is then recorded as seen both in saves and in progress.
	/// </summary>
	private void ShowPlayer(bool playerAtCurrent)
	{
		BaseMapMarker target = GetMarkerForPlayer(playerAtCurrent);
		if (target == null) return;

		if (mPlayer != null)
		{
			Destroy(mPlayer.gameObject);
		}

		GameObject playerObject = ResourceManager.Create("PlayerMarker");
		playerObject.transform.SetParent(LevelsContainer.transform);
		mPlayer = playerObject.GetComponent<PlayerMarker>();
		mPlayer.Initialize();

		if (playerAtCurrent)
		{
			if (ShowOnLoad())
			{
				mPlayer.PlaceAboveMarker(target, null, () =>
				{
					DialogManager.Instance.Show<SpecialOfferController>("SpecialOfferDialog", dc =>
					{
						dc.SetupForChapterOffer(Game.Instance.CurrentArea);
					}, null);
					SaveUtils.SetSeenSpecialOffer(Game.Instance.CurrentArea, true);
					Game.Instance.Progress.Chapters[Game.Instance.CurrentArea].SeenSpecialOffer = true;
				});
			}
			else
			{
				mPlayer.PlaceAboveMarker(target, null, null);
			}
		}
		else
		{
			BaseMapMarker current = GetMarkerForPlayer(true);
			mPlayer.PlaceAboveMarker(target, current, null);
		}
	}

	private bool ShowOnLoad()
	{
		// All four conditions must hold: the shop prompts on first load, this chapter's offer is
		// unseen, the player's current marker lies in this chapter, and the chapter is not area 0.
		return StoreManager.Instance.Shop.PromptTime == SpecialOfferPromptTime.FirstLoad
			&& !Game.Instance.Progress.Chapters[Game.Instance.CurrentArea].SeenSpecialOffer
			&& Game.Instance.Progress.CurrentPlayerMarker.Chapter == Game.Instance.CurrentArea
			&& Game.Instance.CurrentArea != 0;
	}

	/// <summary>
	/// Skipped while CamPercent is outside 0..PathRightEdge. The tilt delta is scaled by
	/// TiltSensitivity (y halved) and negated onto the child's local position. For example, delta
	/// (0.2, 0.4) at sensitivity 0.5 gives local position (−0.1, −0.1, 0).
	/// </summary>
	private void AdjustTilt()
	{
		if (CamPercent < 0f || CamPercent > PathRightEdge) return;

		if (Application.isPlaying)
		{
			Vector3 tilt = InputManager.Instance.LastTilt - mTiltOffset;
			Vector3 offset = new Vector3(tilt.x * TiltSensitivity, tilt.y * TiltSensitivity * 0.5f, 0f);
			MapCameraChild.transform.localPosition = new Vector3(-offset.x, -offset.y, 0f);
			MapCameraChild.transform.LookAt(LookAt.transform);
		}
	}

	/// <summary>
	/// Forces Locked and sets the flag that turns the other state setters into no-ops until
	/// ModalUnlock.
	/// </summary>
	public void ModalLock()
	{
		mModalLock = true;
		mState.ForceSetState("Locked");
	}

	public void ModalUnlock()
	{
		mModalLock = false;
		mState.ForceSetState("Rest");
	}

	public void Lock()
	{
		if (mModalLock) return;
		mState.ForceSetState("Locked");
	}

	public void Resume()
	{
		if (mModalLock) return;
		// The only setter here that goes through SetState rather than ForceSetState.
		mState.SetState("Rest");
	}

	public void Showcase()
	{
		if (mModalLock) return;
		// Ignored while mAnimateToIntro is set; otherwise it also clears the hard lock.
		if (mAnimateToIntro) return;
		mHardLock = false;
		mState.ForceSetState("Showcasing");
	}

	public void Settle()
	{
		if (mModalLock) return;
		mState.ForceSetState("Settling");
	}

	public void Rest()
	{
		if (mModalLock) return;
		mHardLock = false;
		mState.ForceSetState("Rest");
	}

	public void Intro()
	{
		if (mModalLock) return;
		mState.ForceSetState("Intro");
	}

	public void QuoteReveal()
	{
		if (mModalLock) return;
		mState.ForceSetState("QuoteReveal");
	}

	public void Scrolling()
	{
		if (mModalLock) return;
		mState.ForceSetState("Scrolling");
	}

	/// <summary>
	/// Replaces the Progress marker for this pie and slice with an intro marker at the same
	/// position, path fraction and list index, reusing its data object with Complete and Theme set.
	/// If no such marker exists, the camera slides to the player instead. The new intro becomes the
	/// focus and the last completed marker, which FinishRevealIntroCard relies on.
	/// </summary>
	public void CompleteProgressMarker(int pie, int slice, LifeFocusType theme)
	{
		int index = -1;
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mLevels[i].Data.Pie == pie && mLevels[i].Data.Slice == slice && mLevels[i].MarkerType == MapMarkerType.Progress)
			{
				index = i;
				break;
			}
		}

		if (index == -1 || mLevels[index].MarkerType != MapMarkerType.Progress)
		{
			GoToPlayerMarker();
			return;
		}

		ProgressPoint data = mLevels[index].Data;
		data.Complete = true;
		data.Theme = theme;
		Vector3 position = mLevels[index].gameObject.transform.position;
		float percent = mLevels[index].PathPercent;

		mLevels[index].Terminate();
		Destroy(mLevels[index].gameObject);
		mLevels.RemoveAt(index);

		IntroMarker intro = PlaceIntroMarker(data, position, percent);
		// PlaceIntroMarker appends to mLevels, so the marker is moved back to the removed slot to
		// keep path order.
		mLevels.Remove(intro);
		mLevels.Insert(index, intro);
		intro.Show(0.5f, 0f, () => ShowPlayer(true));
		mLastCompletedSliceMarker = intro;
		mFocusMarker = intro;
		intro.SetFocusSelected();

		if (ProgressSequence != null)
		{
			// Passes the list index, not an id, to the sequencer.
			ProgressSequence.NewCompletedMarker = index;
		}
	}

	/// <summary>
	/// Turns the first Progress marker at or after indexOfLastCompleted into a goal with the given
	/// theme and rebuilds it. Because Goal is now true, PlaceProgressMarker creates a fresh
	/// ProgressSequencer for it. The list index is passed as its order.
	/// </summary>
	public void CreateNewProgressMarker(int pie, int slice, LifeFocusType theme, int indexOfLastCompleted)
	{
		int index = GetNextProgressMarker(indexOfLastCompleted);
		if (index == -1) return;

		BaseMapMarker marker = mLevels[index];
		marker.Data.Goal = true;
		marker.Data.Theme = theme;
		ProgressPoint data = marker.Data;
		float percent = mLevels[index].PathPercent;
		// Position is recomputed from the stored path fraction rather than read from the old
		// object.
		Vector3 position = iTween.PointOnPath(LevelsPath.GetPath(), percent);

		mLevels[index].Terminate();
		Destroy(mLevels[index].gameObject);
		mLevels.RemoveAt(index);

		ProgressMarker progress = PlaceProgressMarker(index, data, position, percent);
		mLevels.Remove(progress);
		mLevels.Insert(index, progress);
	}

	/// <summary>
	/// The search includes startIndex itself and returns -1 when no Progress marker follows.
	/// </summary>
	public int GetNextProgressMarker(int startIndex)
	{
		for (int i = startIndex; i < mLevels.Count; i++)
		{
			if (mLevels[i].MarkerType == MapMarkerType.Progress)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The first drag enters Scrolling and hides any showcase. Drags shorter than one unit still do
	/// that but do not move the view. The last drag is kept so HandleLateDrag can replay it.
	/// </summary>
	public void HandleDrag(Vector2 thisDrag, Vector2 totalDrag)
	{
		if (DisableInput || mAutomated) return;

		if (!mState.Is("Scrolling"))
		{
			Scrolling();
		}
		if (mFocusMarker != null)
		{
			HideShowcaseLevel();
		}
		if (thisDrag.magnitude < 1f) return;

		mThisDrag = thisDrag;
		ScrollView(mThisDrag);
	}

	/// <summary>
	/// Re-applies the stored drag while Scrolling, which lets the tracker keep closing its gap to
	/// the finger.
	/// </summary>
	private void HandleLateDrag()
	{
		if (DisableInput) return;
		if (mAutomated) return;

		if (mState.Is("Scrolling"))
		{
			ScrollView(mThisDrag);
		}
	}

	/// <summary>
	/// Resets finger, current and tracker positions to the touch x, so smoothing starts from a zero
	/// gap. When input is allowed, any running snap is cancelled through EndSnap.
	/// </summary>
	public void HandleTouch(Vector2 pos)
	{
		if (mHardLock || mAutomated) return;
		if (mState.CurrentState == "QuoteReveal") return;

		TouchPos = pos.x;
		CurrentPos = TouchPos;
		TrackerPos = TouchPos;

		if (!DisableInput)
		{
			EndSnap();
		}
	}

	public void HandleClick(Vector2 pos)
	{
		if (mAutomated) return;

		// Runs before the DisableInput check because the Intro state itself disables input, yet an
		// intro focus must still respond to taps.
		if (mState.CurrentState == "Intro" && mFocusMarker != null && mFocusMarker.MarkerType == MapMarkerType.Intro)
		{
			mFocusMarker.FocusSelect();
		}

		if (DisableInput) return;
		if (Game.Instance.Tutorials.GameLocked) return;

		// The screen point is projected into the map camera using the first path point's z as
		// depth, and into the UI camera for the quote box test.
		Vector3 worldPoint = MapCamera.GetComponentInChildren<Camera>().ScreenToWorldPoint(new Vector3(pos.x, pos.y, LevelsPath.GetPath()[0].z));
		Vector3 uiPoint = CameraManager.Instance.GetCamera("UI").ScreenToWorldPoint(new Vector3(pos.x, pos.y));

		BoxCollider2D quoteBox = QuoteControl.GetQuoteBoundingBox();
		if (quoteBox != null && quoteBox.OverlapPoint(new Vector2(uiPoint.x, uiPoint.y)))
		{
			QuoteControl.LaunchQuoteJournal();
		}

		// Every marker under the point is handled. Tapping the focused marker selects it; any
		// other marker settles, hides the showcase and snaps with select = true, so it is selected
		// on arrival.
		for (int i = 0; i < mLevels.Count; i++)
		{
			CircleCollider2D markerCollider = mLevels[i].Collider.GetComponent<CircleCollider2D>();
			if (markerCollider.OverlapPoint(new Vector2(worldPoint.x, worldPoint.y)))
			{
				Logger.Log("MARKER HIT!!!", 1, LogTag.Interactions);
				if (mFocusMarker == mLevels[i])
				{
					mFocusMarker.FocusSelect();
				}
				else
				{
					Settle();
					HideShowcaseLevel();
					SnapToMarker(mLevels[i], 1f, false, true);
				}
			}
		}
	}

	/// <summary>
	/// Acts only at the end of a scroll. The target projects drag momentum ahead; when the camera
	/// is past an edge the x-only edge snap is used.
	/// </summary>
	public void HandleRelease(Vector2 pos)
	{
		if (DisableInput) return;
		if (!mState.Is("Scrolling")) return;

		BaseMapMarker target = GetTargetMarker();
		if (target == null) return;

		if (CamPercent > PathRightEdge || CamPercent < 0f)
		{
			SnapToMarkerFromEdge(target);
		}
		else
		{
			SnapToMarker(target, 1f, true, false);
		}
	}

	/// <summary>
	/// Hides the showcase and, after one second, destroys and rebuilds all markers. It then snaps
	/// to the chapter's first level with doubled snap time and reveals the markers from there.
	/// </summary>
	public void HandleMapRefresh()
	{
		HideShowcaseLevel();
		Wait.For(1f, () =>
		{
			for (int i = 0; i < mLevels.Count; i++)
			{
				if (mLevels[i] != null && mLevels[i].gameObject != null)
				{
					Destroy(mLevels[i].gameObject);
				}
				if (mProgressSequence != null)
				{
					mProgressSequence.DestroyObjects();
					mProgressSequence = null;
				}
			}
			mLevels.Clear();
			PlaceLevelMarkers();

			BaseMapMarker first = GetFirstLevel();
			SnapToMarker(first, 2f, true, false);
			ShowLevelMarkers(1f, 0.75f, false, first);
		}, true);
	}

	public void HandleFiveFingerTouch()
	{
		DialogManager.Instance.Show("DebugMainMenu", null);
	}

	private void HandleBackButtonPress()
	{
		// The back button is ignored while Locked or while any of these dialogs is open; otherwise
		// the map locks and asks for confirmation, and Cancel removes the dialog and resumes.
		if (mState.CurrentState == "Locked"
			|| DialogManager.Instance.IsActiveUI("GenericChoiceDialog")
			|| DialogManager.Instance.IsActiveUI("PreGameDialog")
			|| DialogManager.Instance.IsActiveUI("PowerUpStoreDialog")
			|| DialogManager.Instance.IsActiveUI("PurchaseReviewDialog")
			|| DialogManager.Instance.IsActiveUI("MoveLivesDialog")
			|| DialogManager.Instance.IsActiveUI("RateAppDialog"))
		{
			return;
		}

		Lock();
		GenericChoiceDialog dialog = DialogManager.Instance.Show<GenericChoiceDialog>("GenericChoiceDialog", CanvasTarget.Main, null);
		dialog.SetData("Exit Bold Moves?", "Are you sure you want to quit?", QuitApp, CancelQuitApp);
	}

	private void QuitApp()
	{
		Debug.Log("User quit the application");
		Application.Quit();
	}

	private void CancelQuitApp()
	{
		DialogManager.Instance.Remove("GenericChoiceDialog", null);
		Resume();
	}

	public void FinishRevealIntroCard(int pie, LifeFocusType theme)
	{
		// Requires CompleteProgressMarker to have run first, since that is the only place
		// mLastCompletedSliceMarker is set.
		mLastCompletedSliceMarker.FinishThemeSelectReveal();
	}

	public void SetThemeOnLevels(List<long> levels, LifeFocusType theme)
	{
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (levels.Contains(mLevels[i].Id))
			{
				// Current but locked markers in the set are activated before the theme is applied.
				if (mLevels[i].IsCurrent && mLevels[i].Locked)
				{
					mLevels[i].SetActive();
				}
				mLevels[i].SetTheme(theme);
			}
		}
	}

	public void ActivateLevel(long id)
	{
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (id == mLevels[i].Id)
			{
				mLevels[i].SetActive();
				return;
			}
		}
	}

	/// <summary>
	/// Smooths the drag, then moves camera and look-at. For example, with screen width 1000,
	/// tracker at 0 and a +50 drag, the gap is 50, the step is 10, LastDrag is −0.01 and CamPercent
	/// falls by 0.004 at speed 0.4, so dragging right moves toward the path start. Out-of-range
	/// values are left in CamPercent and handed to DragPast.
	/// </summary>
	private void ScrollView(Vector2 drag)
	{
		CurrentPos += drag.x;
		float difference = CurrentPos - TrackerPos;
		float step = difference * mTrackerModifier;
		TrackerPos += step;
		LastDrag = -step / Screen.width;
		CamPercent = CamPercent + LastDrag * ScrollSpeed;

		if (CamPercent < 0f)
		{
			DragPast(false, LastDrag * ScrollSpeed);
			return;
		}
		if (CamPercent > PathRightEdge)
		{
			DragPast(true, LastDrag * ScrollSpeed);
			return;
		}

		Vector3 cameraPosition = iTween.PointOnPath(Rail.GetPath(), CamPercent);
		MapCamera.transform.position = cameraPosition;
		Vector3 lookAtPosition = iTween.PointOnPath(LevelsPath.GetPath(), CamPercent) + new Vector3(0f, LookAtPointOffset, 0f);
		LookAt.transform.position = lookAtPosition;
		MapCameraChild.transform.LookAt(LookAt.transform);
	}

	/// <summary>
	/// Rubber-band overshoot. The overshoot in path fraction is capped at 0.1 and scaled to 0..1,
	/// then eased (EaseOutQuint) into 0..width × allowance, and the camera is offset in x from the
	/// rail's end point. For example, 0.05 past the right edge gives progress 0.5. The look-at
	/// point is not moved here.
	/// </summary>
	private void DragPast(bool right, float lastChange)
	{
		float startX = LevelsPath.GetPath()[0].x;
		float endX = iTween.PointOnPath(LevelsPath.GetPath(), PathRightEdge).x;
		float width = endX - startX;

		if (right)
		{
			float progress = Mathf.Min(CamPercent - PathRightEdge, 0.1f) * 10f;
			float overage = Easing.EaseFunction(EaseType.EaseOutQuint)(0f, width * PathPercentOverageAllowance, progress);
			Vector3 edge = iTween.PointOnPath(Rail.GetPath(), PathRightEdge);
			MapCamera.transform.position = edge + new Vector3(overage, 0f, 0f);
		}
		else
		{
			float progress = Mathf.Min(-CamPercent, 0.1f) * 10f;
			float overage = Easing.EaseFunction(EaseType.EaseOutQuint)(0f, width * PathPercentOverageAllowance, progress);
			Vector3 edge = iTween.PointOnPath(Rail.GetPath(), 0f);
			MapCamera.transform.position = edge + new Vector3(-overage, 0f, 0f);
		}
	}

	private BaseMapMarker GetTargetMarker()
	{
		if (mLevels.Count == 0) return null;

		// Projects 1.5 times the last drag step ahead so a fling favours the marker in its
		// direction, clamped to 0..1.
		float targetPercent = CamPercent + LastDrag * 1.5f;
		if (targetPercent < 0f) targetPercent = 0f;
		if (targetPercent > 1f) targetPercent = 1f;

		Vector3 target = iTween.PointOnPath(LevelsPath.GetPath(), targetPercent);
		// Markers are compared by x distance only. Starting at 100 means that if none is within
		// 100 units, index 0 is returned.
		float closest = 100f;
		int closestIndex = 0;
		for (int i = 0; i < mLevels.Count; i++)
		{
			float markerX = mLevels[i].gameObject.transform.position.x;
			float distance = Mathf.Abs(target.x - markerX);
			if (distance < closest)
			{
				closest = distance;
				closestIndex = i;
			}
		}
		return mLevels[closestIndex];
	}

	/// <summary>
	/// Same nearest-by-x search at a given fraction, without the empty-list check.
	/// </summary>
	private BaseMapMarker GetTargetMarker(float camPercent)
	{
		Vector3 target = iTween.PointOnPath(LevelsPath.GetPath(), camPercent);
		float closest = 100f;
		int closestIndex = 0;
		for (int i = 0; i < mLevels.Count; i++)
		{
			float markerX = mLevels[i].gameObject.transform.position.x;
			float distance = Mathf.Abs(target.x - markerX);
			if (distance < closest)
			{
				closest = distance;
				closestIndex = i;
			}
		}
		return mLevels[closestIndex];
	}

	private BaseMapMarker GetMarkerFromData(ProgressPoint data)
	{
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mLevels[i].Id == data.Id && mLevels[i].MarkerType == data.Type)
			{
				return mLevels[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Fixed 0.35 s snap that interpolates only x from the current camera position, taking y and z
	/// straight from the target rail point. CamPercent is updated only on completion, which also
	/// ends the snap.
	/// </summary>
	private void SnapToMarkerFromEdge(BaseMapMarker level)
	{
		Settle();
		CameraSnapFrom = MapCamera.transform.position;
		mFocusMarker = level;
		float time = 0.35f;

		SnapSequence = Tween.CreateSequence("SnapMapCamToLevel", MapCamera, () =>
		{
			CamPercent = level.PathPercent;
			EndSnap();
		}, 0f);
		SnapSequence.AddClip(Tween.OnUpdate(UpdateCameraSnapFromEdge, time, EaseType.EaseOutQuint, 0f));
		SnapSequence.Play();
	}

	private void UpdateCameraSnapFromEdge(float val)
	{
		Vector3 target = iTween.PointOnPath(Rail.GetPath(), mFocusMarker.PathPercent);
		float distance = target.x - CameraSnapFrom.x;
		float x = CameraSnapFrom.x + distance * val;
		MapCamera.transform.position = new Vector3(x, target.y, target.z);

		Vector3 lookAtPosition = LookAt.transform.position;
		LookAt.transform.position = new Vector3(x, lookAtPosition.y, lookAtPosition.z);
		MapCameraChild.transform.LookAt(LookAt.transform);

		// At 75 % progress, if still Settling, the map switches to Showcasing, so this fires once
		// per snap.
		if (val > 0.75f && mState.Is("Settling"))
		{
			Showcase();
			ShowcaseFocusMarker();
		}
	}

	/// <summary>
	/// Duration grows with path distance: 0.35 + |Δ| × 8 × timeMultiplier. For example, 0.2 to 0.3
	/// takes 1.15 s at multiplier 1 and 1.95 s at 2. With showcase false Settle is skipped, so the
	/// 75 % showcase trigger fires only if the map is already Settling. With select true the marker
	/// is selected on completion.
	/// </summary>
	private void SnapToMarker(BaseMapMarker marker, float timeMultiplier = 1f, bool showcase = true, bool select = false)
	{
		if (showcase)
		{
			Settle();
		}
		CameraSnapFrom = MapCamera.transform.position;
		LookAtSnapFrom = LookAt.transform.position;
		CamPercentSnapFrom = CamPercent;
		mFocusMarker = marker;

		float distance = Mathf.Abs(marker.PathPercent - CamPercent);
		float time = 0.35f + distance * 8f * timeMultiplier;

		SnapSequence = Tween.CreateSequence("SnapMapCamToLevel", MapCamera, () =>
		{
			EndSnap();
			if (select && marker != null)
			{
				marker.FocusSelect();
			}
		}, 0f);
		SnapSequence.AddClip(Tween.OnUpdate(UpdateCameraSnap, time, EaseType.EaseOutQuint, 0f));
		SnapSequence.Play();
	}

	/// <summary>
	/// Interpolates CamPercent and the camera toward the focus marker's rail point. Inside the
	/// valid range the look-at moves toward its lifted path point; outside it, the look-at only
	/// follows the camera's x.
	/// </summary>
	private void UpdateCameraSnap(float val)
	{
		if (mFocusMarker == null) return;

		CamPercent = Mathf.Lerp(CamPercentSnapFrom, mFocusMarker.PathPercent, val);
		Vector3 cameraTarget = iTween.PointOnPath(Rail.GetPath(), mFocusMarker.PathPercent);
		Vector3 cameraPosition = Vector3.Lerp(CameraSnapFrom, cameraTarget, val);
		MapCamera.transform.position = cameraPosition;

		if (CamPercent <= PathRightEdge && CamPercent >= 0f)
		{
			Vector3 lookAtTarget = iTween.PointOnPath(LevelsPath.GetPath(), mFocusMarker.PathPercent) + new Vector3(0f, LookAtPointOffset, 0f);
			LookAt.transform.position = Vector3.Lerp(LookAtSnapFrom, lookAtTarget, val);
		}
		else
		{
			Vector3 lookAtPosition = LookAt.transform.position;
			LookAt.transform.position = new Vector3(cameraPosition.x, lookAtPosition.y, lookAtPosition.z);
		}
		MapCameraChild.transform.LookAt(LookAt.transform);

		if (val > 0.75f && mState.Is("Settling"))
		{
			Showcase();
			ShowcaseFocusMarker();
		}
	}

	/// <summary>
	/// Only Level markers open the pre-game dialog; every other type shows the map HUD.
	/// </summary>
	private void ShowPreGameDialog()
	{
		if (mFocusMarker.MarkerType == MapMarkerType.Level)
		{
			DialogManager.Instance.Show<PreGameController>("PreGameDialog", SetUpPreGameDialog, null);
		}
		else if (mFocusMarker.MarkerType == MapMarkerType.Progress)
		{
			DialogManager.Instance.Show("MapHUD", null);
		}
		else if (mFocusMarker.MarkerType == MapMarkerType.Portal)
		{
			DialogManager.Instance.Show("MapHUD", null);
		}
		else
		{
			DialogManager.Instance.Show("MapHUD", null);
		}
	}

	private void SetUpPreGameDialog(PreGameController ctrl)
	{
		ctrl.SetUpForNormalLevel(mFocusMarker.Id, false);
	}

	/// <summary>
	/// Clears the hard lock, kills any running snap tween and returns to Rest unless the Intro
	/// state holds. It then broadcasts the settled marker id, or 0 with no focus.
	/// </summary>
	private void EndSnap()
	{
		mHardLock = false;
		if (mState.CurrentState != "Intro")
		{
			Rest();
		}
		if (SnapSequence != null && !SnapSequence.IsComplete)
		{
			SnapSequence.ForceKill();
		}
		SnapSequence = null;
		if (mState.CurrentState != "Intro")
		{
			Rest();
		}
		Signal.Send<long>(SigType.MapSettleOnMarker, mFocusMarker == null ? 0L : mFocusMarker.Id);
	}

	/// <summary>
	/// Fixed 1.25 s EaseInOutQuint slide that reuses UpdateCameraSnap. Lock then Settle leaves the
	/// map Settling, so the showcase trigger can fire. CamPercentSnapFrom is not refreshed here, so
	/// CamPercent interpolates from the value stored by the last SnapToMarker.
	/// </summary>
	private void SlideToMarker(BaseMapMarker marker, float timeMultiplier, Action endAction)
	{
		Lock();
		if (MapCamera != null)
		{
			CameraSnapFrom = MapCamera.transform.position;
		}
		if (LookAt != null)
		{
			LookAtSnapFrom = LookAt.transform.position;
		}
		mFocusMarker = marker;
		Settle();

		SnapSequence = Tween.CreateSequence("SnapMapCamToLevel", MapCamera, () => EndSlide(endAction), 0f);
		SnapSequence.AddClip(Tween.OnUpdate(UpdateCameraSnap, 1.25f, EaseType.EaseInOutQuint, 0f));
		SnapSequence.Play();
	}

	/// <summary>
	/// Clears the tween reference and runs the action; unlike EndSnap it neither restores Rest nor
	/// broadcasts a settle.
	/// </summary>
	private void EndSlide(Action endAction)
	{
		SnapSequence = null;
		if (endAction != null)
		{
			endAction();
		}
	}

	/// <summary>
	/// With no marker given, it falls back to the drag-projected target, then resumes.
	/// </summary>
	public void ShowcaseMarker(BaseMapMarker marker)
	{
		mFocusMarker = marker;
		if (mFocusMarker == null)
		{
			mFocusMarker = GetTargetMarker();
		}
		if (mFocusMarker != null)
		{
			ShowcaseFocusMarker();
		}
		Resume();
	}

	private void ShowcaseFocusMarker()
	{
		// Locked level markers are not showcased at all.
		if (mFocusMarker.MarkerType == MapMarkerType.Level && mFocusMarker.Locked) return;

		if (mFocusMarker.MarkerType == MapMarkerType.Level)
		{
			LevelMarker levelMarker = (LevelMarker)mFocusMarker;
			// Hard and speed levels announce themselves before the quote is shown.
			if (levelMarker.Mode == LevelModeType.Difficult)
			{
				Signal.Send(SigType.MapShowcaseHardLevel);
			}
			else if (levelMarker.Mode == LevelModeType.Speed)
			{
				Signal.Send(SigType.MapShowcaseSpeedLevel);
			}
			ShowQuote(0f, 0.75f);
			mFocusMarker.ShowShowcase(0f);
		}
		else
		{
			HideQuote();
			mFocusMarker.ShowShowcase(0f);
		}
	}

	/// <summary>
	/// Clears the focus, which is why HandleDrag hides the showcase only once per drag.
	/// </summary>
	public void HideShowcaseLevel()
	{
		if (mFocusMarker == null) return;

		HideQuote();
		mFocusMarker.HideShowcase(0f);
		mFocusMarker = null;
	}

	public BaseMapMarker GetMapMarkerById(long id)
	{
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mLevels[i].Id == id)
			{
				return mLevels[i];
			}
		}
		return null;
	}

	private BaseMapMarker GetProgressMarker(int pie, int slice)
	{
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mLevels[i].Data.Pie == pie && mLevels[i].Data.Slice == slice)
			{
				// Accepts Intro as well as Progress, because completed slices are replaced by
				// intro markers.
				if (mLevels[i].MarkerType == MapMarkerType.Intro || mLevels[i].MarkerType == MapMarkerType.Progress)
				{
					return mLevels[i];
				}
			}
		}
		return null;
	}

	public void PlacePlayerMarker(float delay, bool current)
	{
	}

	/// <summary>
	/// Resolves where the player stands: the current marker (or the last one when that is null), or
	/// the last marker when current is false. If that marker lies in another chapter, the end
	/// portal is used when it is ahead and the start portal when it is behind. Each failed step
	/// logs and returns null.
	/// </summary>
	public BaseMapMarker GetMarkerForPlayer(bool current)
	{
		ProgressPoint point = null;
		if (current)
		{
			point = Game.Instance.Progress.CurrentPlayerMarker;
			if (point == null)
			{
				point = Game.Instance.Progress.LastPlayerMarker;
			}
		}
		else
		{
			point = Game.Instance.Progress.LastPlayerMarker;
		}

		if (point == null) return null;

		int area = Game.Instance.Progress.GetAreaOfMarkerId(point.Id);
		if (area != Game.Instance.CurrentArea)
		{
			Logger.Log("There is no player marker on this map", 1, LogTag.Map);
			if (area > Game.Instance.CurrentArea)
			{
				point = Game.Instance.Progress.GetEndPortalMarker(Game.Instance.CurrentArea);
			}
			else
			{
				point = Game.Instance.Progress.GetStartPortalMarker(Game.Instance.CurrentArea);
			}
		}

		if (point == null)
		{
			Logger.Log("The player marker location cannot be found", 2, LogTag.Map);
			return null;
		}

		BaseMapMarker marker = GetMapMarkerById(point.Id);
		if (marker == null)
		{
			Logger.Log("The marker for the player cannot be found", 2, LogTag.Map);
			return null;
		}
		return marker;
	}

	public void UpdatePlayerMarkerPicture()
	{
		if (mPlayer != null)
		{
			mPlayer.SetPicture();
		}
	}

	public void ShowQuote(float delay, float time)
	{
		// Requires a focus marker; the quote shown comes from its data.
		QuoteControl.ShowQuote(mFocusMarker.Data);
	}

	public void HideQuote()
	{
		if (QuoteControl.ShowingQuote)
		{
			QuoteControl.HideCurrent();
		}
	}

	/// <summary>
	/// Focuses the last played level, enters QuoteReveal and jumps CamPercent to it before the
	/// camera push. With playNext the level-complete dialog is removed at the end; otherwise the
	/// camera snaps onto the level. If that level is not on this map, nothing happens.
	/// </summary>
	public void AnimateQuoteReveal(float delay, float textReveal, float cameraSettle, bool playNext = true)
	{
		long lastLevel = Game.Instance.LastLevel;
		BaseMapMarker focus = null;
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mLevels[i].Id == lastLevel)
			{
				focus = mLevels[i];
				break;
			}
		}

		if (focus == null) return;

		mFocusMarker = focus;
		QuoteReveal();
		CamPercent = focus.PathPercent;

		if (playNext)
		{
			AnimateCameraPush(CamPercent, FinishQuoteReveal);
		}
		else
		{
			AnimateCameraPush(CamPercent, () => SnapToMarker(focus, 1f, true, false));
		}
		ShowLevelMarkers(1f, 1f, false, focus);
	}

	/// <summary>
	/// Positions the camera from CamPercent, starting 2.5 units back along z from its rail point;
	/// the 2.5 s move clip is given (0, 0, 2.5) to match that offset. A parallel sequence re-aims
	/// the child camera every frame, and the optional end action runs when both finish.
	/// </summary>
	public void AnimateCameraPush(float pathPercent, Action end = null)
	{
		Vector3 railPoint = iTween.PointOnPath(Rail.GetPath(), CamPercent);
		MapCamera.transform.position = new Vector3(railPoint.x, railPoint.y, railPoint.z - 2.5f);
		Vector3 lookAtPosition = iTween.PointOnPath(LevelsPath.GetPath(), CamPercent) + new Vector3(0f, LookAtPointOffset, 0f);
		LookAt.transform.position = lookAtPosition;
		MapCameraChild.transform.LookAt(LookAt.transform);

		mQuoteRevealComp = Tween.CreateComp("cameraLand");
		TweenSequence moveSequence = mQuoteRevealComp.AddSequence(MapCamera, null, 0f);
		moveSequence.AddClip(Tween.MoveTo(new Vector3(0f, 0f, 2.5f), 2.5f, EaseType.EaseInOutQuad, 0f, true));
		TweenSequence lookSequence = mQuoteRevealComp.AddSequence(MapCamera, null, 0f);
		lookSequence.AddClip(Tween.OnUpdate(UpdateAnimateQuoteReveal, 2.5f, EaseType.EaseInOutCubic, 0f));

		if (end != null)
		{
			mQuoteRevealComp.OnComplete = end;
		}
		mQuoteRevealComp.Play();
	}

	public void UpdateAnimateQuoteReveal(float val)
	{
		MapCameraChild.transform.LookAt(LookAt.transform);
	}

	public void FinishQuoteReveal()
	{
		DialogManager.Instance.Remove("LevelCompleteDialog", null);
	}

	/// <summary>
	/// Slides to the marker after the focus in mLevels, then opens its pre-game dialog; it needs a
	/// focus marker.
	/// </summary>
	public void PlayNextLevel()
	{
		HideQuote();
		BaseMapMarker next = GetNextLevel();
		SlideToMarker(next, 1f, () => ShowPreGameDialog());
	}

	public void CenterOnNextLevel(Action onComplete)
	{
		HideQuote();
		BaseMapMarker next = GetNextLevel();
		SlideToMarker(next, 1f, () =>
		{
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	public void GoToPlayerMarker()
	{
		BaseMapMarker marker = GetMarkerForPlayer(true);
		SlideToMarker(marker, 1f, null);
	}

	/// <summary>
	/// Chooses the marker with the smallest path fraction strictly greater than this one; if there
	/// is none, it slides back to thisMarker.
	/// </summary>
	public void GoToNextMarker(BaseMapMarker thisMarker)
	{
		BaseMapMarker next = thisMarker;
		float current = thisMarker.PathPercent;
		float nearest = 2f;
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mLevels[i].PathPercent > current && mLevels[i].PathPercent < nearest)
			{
				nearest = mLevels[i].PathPercent;
				next = mLevels[i];
			}
		}
		SlideToMarker(next, 1f, null);
	}

	public void PlayFirstLevel()
	{
		HideQuote();
		BaseMapMarker firstLevelMarker = GetFirstLevel();
		SlideToMarker(firstLevelMarker, 1f, () =>
		{
			int levelIndex = Game.Instance.GetLevelIndexFromUnorderedList(firstLevelMarker.Id);
			Game.Instance.TransitionToLevel(levelIndex, false);
		});
	}

	/// <summary>
	/// Takes the first Level point in chapter data; if there is none, id 0 is looked up.
	/// </summary>
	public BaseMapMarker GetFirstLevel()
	{
		long firstId = 0L;
		List<ProgressPoint> markers = Game.Instance.ChapterList[Game.Instance.CurrentArea].Markers;
		for (int i = 0; i < markers.Count; i++)
		{
			if (markers[i].Type == MapMarkerType.Level)
			{
				firstId = markers[i].Id;
				break;
			}
		}
		return GetMapMarkerById(firstId);
	}

	/// <summary>
	/// Returns the marker after the focus in list order. If the focus is last, the last marker is
	/// returned; if the focus is absent, the first marker is.
	/// </summary>
	public BaseMapMarker GetNextLevel()
	{
		int nextIndex = 0;
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mFocusMarker.Id == mLevels[i].Id)
			{
				nextIndex = i + 1;
				break;
			}
		}

		if (mLevels.Count <= nextIndex)
		{
			Logger.Log("Problem WChapter Levels.", 3, LogTag.Default);
			return mLevels[nextIndex - 1];
		}
		return mLevels[nextIndex];
	}

	public BaseMapMarker GetMarkerInChapter(ProgressPoint marker)
	{
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (marker.Type == mLevels[i].Data.Type && marker.Id == mLevels[i].Id)
			{
				return mLevels[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Locks and hard-locks, then settles on the player's marker. A Level whose order is 1 or less
	/// settles on the first marker instead. When the player's marker is in another chapter, the
	/// last or first marker is used depending on whether that chapter lies ahead.
	/// </summary>
	public void AnimateToCurrentMarker()
	{
		Lock();
		mHardLock = true;

		BaseMapMarker marker = GetMarkerInChapter(Game.Instance.Progress.CurrentPlayerMarker);
		if (marker != null)
		{
			int levelOrder = Game.Instance.Progress.GetLevelOrder(marker.Id);
			if (marker.MarkerType == MapMarkerType.Level && levelOrder <= 1)
			{
				SettleOnMarker(mLevels[0]);
			}
			else
			{
				SettleOnMarker(marker);
			}
		}
		else
		{
			int area = Game.Instance.Progress.GetAreaOfMarkerId(Game.Instance.Progress.CurrentPlayerMarker.Id);
			if (area > Game.Instance.CurrentArea)
			{
				SettleOnMarker(mLevels[mLevels.Count - 1]);
			}
			else
			{
				SettleOnMarker(mLevels[0]);
			}
		}
	}

	public void AnimateToLevel(long levelId)
	{
		Lock();
		mHardLock = true;

		BaseMapMarker marker = GetMapMarkerById(levelId);
		if (marker != null)
		{
			SettleOnMarker(marker);
		}
		else
		{
			// An unknown id settles on the last marker.
			SettleOnMarker(mLevels[mLevels.Count - 1]);
		}
	}

	public void AnimateToSlice(int pie, int slice)
	{
		Lock();
		mHardLock = true;

		BaseMapMarker marker = GetProgressMarker(pie, slice);
		if (marker != null)
		{
			SettleOnMarker(marker);
		}
		else
		{
			SettleOnMarker(mLevels[mLevels.Count - 1]);
		}
	}

	/// <summary>
	/// Maps 0..1 onto 0..the highest marker fraction, then picks the nearest marker by x. For
	/// example, a highest fraction of 0.9 and input 0.5 aim at 0.45.
	/// </summary>
	public void AnimateToPercent(float camPercent)
	{
		float maxPercent = 0f;
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mLevels[i].PathPercent > maxPercent)
			{
				maxPercent = mLevels[i].PathPercent;
			}
		}

		float targetPercent = Mathf.Lerp(0f, maxPercent, camPercent);
		BaseMapMarker target = GetTargetMarker(targetPercent);
		Lock();
		mHardLock = true;
		SettleOnMarker(target);
	}

	public void SlideToSlice(int pie, int slice)
	{
		BaseMapMarker marker = GetProgressMarker(pie, slice);
		if (marker == null) return;
		SnapToMarker(marker, 1f, true, false);
	}

	/// <summary>
	/// Same mapping as AnimateToPercent, but animated with a snap from the current position instead
	/// of a jump.
	/// </summary>
	public void SlideToPercent(float percent)
	{
		Logger.Log(mState.CurrentState, 1, LogTag.Default);
		Settle();

		float maxPercent = 0f;
		for (int i = 0; i < mLevels.Count; i++)
		{
			if (mLevels[i].PathPercent > maxPercent)
			{
				maxPercent = mLevels[i].PathPercent;
			}
		}

		float targetPercent = Mathf.Lerp(0f, maxPercent, percent);
		BaseMapMarker target = GetTargetMarker(targetPercent);
		if (target == null) return;
		SnapToMarker(target, 1f, true, false);
	}

	public void SlideToMarkerId(long id)
	{
		BaseMapMarker marker = GetMapMarkerById(id);
		if (marker == null) return;
		SnapToMarker(marker, 1f, true, false);
	}

	/// <summary>
	/// Jumps the camera straight onto the marker, clamping fractions above 1. The following
	/// SnapToMarker therefore covers zero distance and lasts 0.35 s, moving Locked to Settling so
	/// the showcase fires, and EndSnap clears the hard lock. Markers are then revealed outward from
	/// this marker with the player at its current position.
	/// </summary>
	private void SettleOnMarker(BaseMapMarker marker)
	{
		Lock();
		mHardLock = true;

		CamPercent = marker.PathPercent;
		if (CamPercent > 1f)
		{
			CamPercent = 1f;
		}

		MapCamera.transform.position = iTween.PointOnPath(Rail.GetPath(), CamPercent);
		Vector3 lookAtPosition = iTween.PointOnPath(LevelsPath.GetPath(), CamPercent) + new Vector3(0f, LookAtPointOffset, 0f);
		LookAt.transform.position = lookAtPosition;
		MapCameraChild.transform.LookAt(LookAt.transform);

		SnapToMarker(marker, 2f, true, false);
		ShowLevelMarkers(1f, 0.75f, true, marker);
	}
}
