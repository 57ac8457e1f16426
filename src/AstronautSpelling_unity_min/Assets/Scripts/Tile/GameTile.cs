/*
 * Drives one playable tile: it holds the tile's type, boost, letter, swap count and trap state,
 * and redraws itself when these change. Assigning Type or Trapped, or calling SetLetter, leads
 * into SetSprite. SetSprite either attaches a pooled Spine animation for animated types or picks a
 * static sprite by a composed name. SetDepth then stacks the sprite, shadow, letter and overlay
 * sorting orders from the grid row, the current state and the highlight flag. Initialize must run
 * first, because it caches the renderers and builds the Rest/Active/Moving state machine that
 * these methods read. Cascade and interruptible actions are kept per tile so board code can stop
 * them.
 */
using UnityEngine;
using System;

public class GameTile : BaseTile
{
	protected LetterType mLetter;

	protected MeshRenderer mLetterRenderer;
	protected TextMesh mLetterText;
	protected SpriteRenderer mOverlaySprite;

	protected SpineAnim mSpineAnim;

	protected GameTileType mType;

	protected BoostType mBoost;

	protected bool mArmed;

	protected bool mTrapped;

	/// <summary>
	/// Counts swaps for every tile type; IsDropItem and Settle both read it to decide Snowball
	/// behaviour.
	/// </summary>
	int mSwaps;

	bool mBoostUsed;
	bool mRandom;

	public SpriteRenderer TileSprite { get; set; }
	public SpriteRenderer Shadow { get; set; }

	public LetterType Letter { get { return mLetter; } set { mLetter = value; } }

	public bool Random { get { return mRandom; } set { mRandom = value; } }

	public bool BoostUsed { get { return mBoostUsed; } set { mBoostUsed = value; } }

	bool mHighlight;

	/// <summary>
	/// These three assume a fixed prefab layout: child 0 is the control object, and its children 0
	/// to 3 are the tile sprite, letter, overlay and shadow. Unlike ControlObj and TileObj, they do
	/// not check child counts.
	/// </summary>
	public GameObject LetterObj { get {	return gameObject.transform.GetChild(0).GetChild(1).gameObject;} }
	public GameObject OverlayObj { get { return gameObject.transform.GetChild(0).GetChild(2).gameObject;} }
	public GameObject ShadowObj { get { return gameObject.transform.GetChild(0).GetChild(3).gameObject;} }

	public SpineAnim SpineAnimObj => mSpineAnim;
	public int Swaps { get { return mSwaps; } set { mSwaps = value; } }
	public bool IsSpine { get { return (mSpineAnim != null); } }

	public BoostType BoostedHitBy { get; set; }
	public GameObject ControlObj { get { return (gameObject == null || gameObject.transform.childCount == 0) ? null : gameObject.transform.GetChild(0).gameObject;} }
	public GameObject TileObj { get { return (gameObject.transform.childCount == 0 || gameObject.transform.GetChild(0).childCount == 0) ? null : gameObject.transform.GetChild(0).GetChild(0).gameObject;} }
	/// <summary>
	/// SetSprite runs only when the value actually changes, so assigning the current type again
	/// does not rebuild sprites or Spine animations.
	/// </summary>
	public GameTileType Type
	{
		get { return mType; }
		set
		{
			if (mType != value) {
				mType = value;
				SetSprite();
			}
		}
	}

	public BoostType Boost { get { return mBoost; } set { mBoost = value; } }

	/// <summary>
	/// Unlike Type, every assignment reapplies the trap visuals even when the value is unchanged,
	/// so Trapped = false always runs UnTrap.
	/// </summary>
	public bool Trapped
	{
		get { return mTrapped; }
		set
		{
			mTrapped = value;

			if (mTrapped) { SetTrap(); }
			else { UnTrap(); }
		}
	}

	/// <summary>
	/// A Snowball counts as a drop item only before its second swap: it returns true with mSwaps at
	/// 0 or 1, and false from 2 upwards.
	/// </summary>
	public bool IsDropItem
	{
		get
		{
			if (Type == GameTileType.Item ||
				Type == GameTileType.ItemStrong ||
				Type == GameTileType.SeedDrop ||
				Type == GameTileType.Cactus) {
				return true;
			}

			if (Type == GameTileType.Snowball) {
				if (mSwaps < 2) { return true; }
			}

			return false;
		}
	}

	public bool IsColorTile
	{
		get
		{
			return (Type == GameTileType.Blue ||
					Type == GameTileType.Red ||
					Type == GameTileType.Green ||
					Type == GameTileType.Yellow ||
					Type == GameTileType.Pink ||
					Type == GameTileType.Purple);
		}
	}

	TileCascadeAction mCascadeAction = null;

	public TileCascadeAction CurrentCascadeAction
	{
		get => mCascadeAction;
		set => mCascadeAction = value;
	}

	public BaseAction InterruptableAction { get; set; }

	/// <summary>
	/// Renderers are cached and the state machine is created before Type and Trapped are assigned,
	/// because those setters call SetSprite and SetDepth, which read them.
	/// </summary>
	public override void Initialize(GameTileData data)
	{
		mLetterRenderer = LetterObj.GetComponent<MeshRenderer>();
		mLetterText = LetterObj.GetComponent<TextMesh>();
		mOverlaySprite = OverlayObj.GetComponent<SpriteRenderer>();

		TileSprite = TileObj.GetComponent<SpriteRenderer>();
		Shadow = ShadowObj.GetComponent<SpriteRenderer>();
		ShadowObj.transform.localPosition = new Vector3(0, 0, -0.005f);

		mStates = new StateMachine("GameTile");
		mStates.CreateState("Rest");
		mStates.CreateState("Active");
		mStates.CreateState("Moving");

		mStates.GetState("Rest").OnEnter = EnterRest;
		mStates.GetState("Active").OnEnter = EnterActive;
		mStates.GetState("Moving").OnEnter = EnterMoving;

		Type = data.Tile;
		mSwaps = 0;
		Letter = LetterType.None;
		LetterObj.SetActive(false);
		Boost = BoostType.Normal;

		BoostUsed = false;

		ChainEvaluate = false;
		// This runs UnTrap, which calls SetSprite again and restores any Spine animation to normal
		// speed, zero local position and unit scale.
		Trapped = false;
		Random = data.Rand;
		mHighlight = false;

		mArmed = false;
		OverlayObj.SetActive(false);

		BoostedHitBy = BoostType.Normal;

		Unlock();
		mStates.Begin("Rest");

		SetDepth();
	}

	/// <summary>
	/// Gives the pooled Spine animation back to the manager before destruction. Destroy(this)
	/// removes only this component, not its GameObject.
	/// </summary>
	public override void Terminate()
	{
		if (mSpineAnim != null) {
			SpineAnimManager.Instance.ReturnSpineAnim(mSpineAnim);
			mSpineAnim = null;
		}

		if (this != null) { Destroy(this); }
	}

	/// <summary>
	/// Unregisters the state machine from GameControl, and is skipped when either of them is
	/// already gone.
	/// </summary>
	void OnDestroy()
	{
		if (GameControl.Instance != null && mStates != null) {
			GameControl.Instance.RemoveStateMachine(mStates);
		}
	}

	/// <summary>
	/// The enum value's name is used as the state name. It lines up with the states created in
	/// Initialize only where the names match. Calls made before Initialize are ignored.
	/// </summary>
	public void SetState(TileState s)
	{
		if (mStates == null) { return; }
		mStates.SetState(s.ToString());
	}

	// Callbacks for states
	public void EnterRest() { SetDepth(); }
	public void EnterActive() { SetDepth(); }
	public void EnterMoving() { SetSprite(); }
	public void EnterLocked() { }

	public void DefaultColor()
	{
		Shadow.color = Color.white;
		TileSprite.color = Color.white;
	}

	public void Highlight(bool b)
	{
		mHighlight = b;
		SetDepth();
	}

	/// <summary>
	/// Fades the letter but keeps its colour, while the tile and shadow are reset to white at the
	/// given alpha, which replaces any earlier tint.
	/// </summary>
	public void SetOpacity(float opacity)
	{
		Color c = mLetterText.color;
		Color newC = new Color(c.r, c.g, c.b, opacity);
		mLetterText.color = newC;

		Shadow.color = new Color(1f, 1f, 1f, opacity);
		TileSprite.color = new Color(1f, 1f, 1f, opacity);
	}

	/// <summary>
	/// ColorPurge and Box tiles never take letters. Clearing to None hides the text and downgrades
	/// a Letter boost to Normal. Spine tiles store the letter but keep the text object hidden.
	/// </summary>
	public virtual void SetLetter(LetterType t, bool letterTile = false)
	{
		if (Type == GameTileType.ColorPurge || Type == GameTileType.Box)
			return;

		Letter = t;
		if (t == LetterType.None) {
			LetterObj.SetActive(false);
			if (Boost == BoostType.Letter) { Boost = BoostType.Normal; }
			SetSprite();
		} else {
			if (IsSpine) {
				LetterObj.SetActive(false);
			} else {
				SetLetterColor();
				LetterObj.SetActive(true);

				if (t == LetterType.Wild) {
					mLetterText.text = "?";
				} else {
					mLetterText.text = t.ToString();
				}

				SetSprite();
				// This runs after SetSprite, which also positions the text by type, so the
				// letterTile offset of 0.1 takes precedence.
				LetterObj.transform.localPosition = new Vector3(0, letterTile ? 0.1f : 0, 0);

				SetDepth();
			}
		}
	}

	/// <summary>
	/// Orders are built from a base of 400. Each row adds 10, while an Active non-Snowball tile or
	/// forceOver uses a flat 90 instead. Highlight adds 360, or 260 for Spine. Example: a resting
	/// tile on row 3 without highlight gives tile 430, shadow 429, letter 432, overlay 434 and
	/// Spine 534. The same tile when Active gives 490, 489, 492, 494 and 594.
	/// </summary>
	public void SetDepth(bool forceOver = false)
	{
		int row = Globals.Grid.GetRowOfIndex(Index);
		bool over = ((mStates.CurrentState == "Active" && Type != GameTileType.Snowball) || forceOver);
		int add = (over ? 90 : row * 10);
		// Box and ColorPurge tiles sit one order above other tiles on the same row.
		bool b = (Type == GameTileType.Box || Type == GameTileType.ColorPurge);
		bool m = mHighlight;
		TileSprite.sortingOrder = 400 + add + (b ? 1 : 0) + (m ? 360 : 0);
		Shadow.sortingOrder = TileSprite.sortingOrder - 1;
		mLetterRenderer.sortingOrder = 400 + add + 2 + (m ? 360 : 0);
		mOverlaySprite.sortingOrder = 400 + add + 4 + (m ? 360 : 0); ;
		if (mSpineAnim != null) {
			mSpineAnim.SetDepth(504 + add + (m ? 260 : 0));
		}
	}

	///-------------------------------------------------------------------/
	public override void SetSprite()
	{
		// Animated types take the Spine path: the static tile and shadow are hidden and nothing
		// below runs.
		if (SetupSpineAnim())
		{
			if (TileObj != null) {
				TileObj.SetActive(false);
			}
			Shadow.gameObject.SetActive(false);

			return;
		}

		if (TileObj != null) {
			TileObj.SetActive(true);
		}
		// Set the text color properly for color letters
		SetLetterColor();
		// Item and ItemStrong tiles lift the letter text by 0.1; every other type resets it to the
		// origin.
		if (Type == GameTileType.Item || Type == GameTileType.ItemStrong) {
            mLetterText.gameObject.transform.localPosition = new Vector3(0f, .1f, 0f);
        } else {
            mLetterText.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
        } 

        // If it's a color and does not have a letter on it,
        // then we need to give it a fun background
        bool l = (Type == GameTileType.Item || Type == GameTileType.ItemStrong || Boost == BoostType.Letter || Letter != LetterType.None);
		// The name joins the type with either "Letter" or the boost name. For example, a Blue tile
		// with Normal boost and no letter gives Blue_Normal, and the same tile with a letter gives
		// Blue_Letter. Item and ItemStrong always use the Letter variant.
		string spriteName = Type.ToString() + "_" + (l ? "Letter" : Boost.ToString());

		// Special overrides
		if (Game.Instance.Tiles.IsSpecial(Type)) {
			// Special types replace the composed name entirely with one looked up by type.
			spriteName = GameUtils.GetSpriteNameForTileType(Type);
		} else if (Type == GameTileType.None) {
			// An empty cell shows Empty, or, when it is marked Random, an editor placeholder with
			// a blue shadow.
			if (!Random) {
				spriteName = "Empty";
			} else {
				spriteName = "Editor_RandomColor";
				Shadow.sprite = ResourceManager.GetSprite("Blue_Shadow");
				Shadow.gameObject.SetActive(true);
			}
		}

		// Do the standard business
		TileSprite.sprite = ResourceManager.GetSprite(spriteName);

		// Shadow support
		if (Game.Instance.Tiles.IsMatchable(Type) && !Game.Instance.Tiles.IsSpecial(Type)) {
			// Only matchable, non-special types get a shadow named after their type; all other
			// types hide it.
			Shadow.sprite = ResourceManager.GetSprite(Type.ToString() + "_Shadow");
			Shadow.gameObject.SetActive(true);
		} else {
			Shadow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// When the sprite is missing, this logs and keeps the current sprite instead of clearing it;
	/// SetOveralyTo below does the same for the overlay.
	/// </summary>
	public override void SetSpriteTo(String spriteName)
	{
		Sprite newSprite = ResourceManager.GetSprite(spriteName);
		if (newSprite == null) {
			Logger.Log("Sprite is NULL", Logger.Level.Important, LogTag.Default);
			return;
		} else {
			TileSprite.sprite = newSprite;
		}
	}

	/// <summary>
	/// The overlay object is shown even if the type-named sprite is missing, and in that case the
	/// previous overlay sprite stays.
	/// </summary>
	public void SetOverlay()
	{
		OverlayObj.SetActive(true);
		string spriteName = Type.ToString() + "_Overlay";
		Sprite newSprite = ResourceManager.GetSprite(spriteName);
		if (newSprite == null) {
			Logger.Log("Sprite is NULL " + spriteName, Logger.Level.Important, LogTag.Default);
			return;
		} else {
			mOverlaySprite.sprite = newSprite;
		}
	}

	public void SetOveralyTo(String spriteName)
	{
		Sprite newSprite = ResourceManager.GetSprite(spriteName);
		if (newSprite == null) {
			Logger.Log("Sprite is NULL", Logger.Level.Important, LogTag.Default);
			return;
		} else {
			mOverlaySprite.sprite = newSprite;
		}
	}

	/// <summary>
	/// Tinting is skipped until an overlay sprite has been assigned.
	/// </summary>
	public void SetOverlayColor(Color color)
	{
		if (mOverlaySprite != null && mOverlaySprite.sprite != null) {
			mOverlaySprite.color = color;
		}
	}

	/// <summary>
	/// A return swap plays nothing. The swap direction becomes one of four suffixes, but only a
	/// Blossom plays the resulting swipe clip, followed by one non-looping idle pass.
	/// </summary>
	public virtual void SpineSwap( Direction dir, bool returnSwap)
	{
		if ( returnSwap ) {
			return;
		}

		string rotate = string.Empty;

		if ( dir.x == 0 ) {
			if ( dir.y > 0 ) {
				rotate = "Up";
			} else {
				rotate = "Down";
			}
		} else {
			if ( dir.x > 0 ) {
				rotate = "Left";
			} else {
				rotate = "Right";
			}
		}

		if (Type == GameTileType.Blossom) {
			string s = "swipe" + rotate;

			mSpineAnim.PlayAnimation( s, false, () => {
				mSpineAnim.PlayAnimation( "idle", false, null );
			});
		}
	}

	public void InterruptAction()
	{
		if (InterruptableAction != null) { 
			InterruptableAction.Interrupt();
		}
	}

	///-------------------------------------------------------------------/
	public void StopCurrentCascade()
	{
		// Cancel stops the cascade itself, while the animation-only variant below only kills its
		// animation. Both clear the reference, so a repeated call does nothing.
		if (mCascadeAction != null) {
			mCascadeAction.Cancel();
			mCascadeAction = null;
		}
	}
	///-------------------------------------------------------------------/
	public void StopCurrentCascadeAnimationOnly()
	{
		if (mCascadeAction != null) {
			mCascadeAction.KillAnimation();
			mCascadeAction = null;
		}
	}
	///-------------------------------------------------------------------/

	///-------------------------------------------------------------------/
	/// The tile has been damaged in some way (matched, swapped, etc)
	public override void Damage(DamageType type, GameTileType color, int amount, ActionSet set)
	{
		// Only an unlocked, untrapped Blossom reacts. Type, colour, amount and set are ignored,
		// and the break is handed to the board.
		if (!Locked && !Trapped && Type == GameTileType.Blossom) {
			Globals.Board.BreakBlossom(this);
		}
	}

	public override void InstantDamage(DamageType type, GameTileType color, int amount) { }

	/// <summary>
	/// Every tile counts its swaps, but only a Snowball asks the board to grow it.
	/// </summary>
	public void CountSwap()
	{
		mSwaps++;
		if (Type == GameTileType.Snowball) {
			Logger.Log("Snowball has " + mSwaps + " Swaps", Logger.Level.Debug, LogTag.Interactions);
			Game.Instance.CurrentLevel.Board.GrowSnowball(this);
		}
	}

	/// <summary>
	/// A Wild letter triggers a guess. Any other letter fills matching quote slots only if it has
	/// not been tried yet, starting from the tile's world position. Telemetry separates Item from
	/// all other types, so ItemStrong is logged as a colour letter.
	/// </summary>
	public void CollectLetter(bool delay = true)
	{
		if (Letter == LetterType.None) { return; }
		if (gameObject == null) {
			Logger.Log("Tried to access a null GameObject", Logger.Level.Warning, LogTag.Default);
			return;
		}

		Vector3 tilePos = gameObject.transform.position;

		switch (Letter) {
			case LetterType.Wild: Game.Instance.CurrentLevel.MakeGuess(false); break;
			case LetterType.None: break;
			default: {
					if (Game.Instance.CurrentLevel.Quote.IsUntried(Letter)) {
						Game.Instance.CurrentLevel.Quote.FillAllAvailableLetters(Letter, tilePos, delay);
						if (Type == GameTileType.Item) {
							TelemetryManager.ProcessCollectLetterItem(Letter, Index);
						} else {
							TelemetryManager.ProcessCollectColorLetter(Letter, Index);
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Item and ItemStrong play drop and then loop idle. A Snowball plays drop before any swap and
	/// drop2 after one. Other types do nothing here.
	/// </summary>
	public virtual void Settle(TileCascadeAction action)
	{

		if (Type == GameTileType.Item) {
			mSpineAnim.PlayAnimation( "drop", false, () => {
				mSpineAnim.PlayAnimation( "idle", true, null );
			} );
		} else if (Type == GameTileType.ItemStrong) {
			mSpineAnim.PlayAnimation( "drop", false, () =>  {
				mSpineAnim.PlayAnimation( "idle", true, null );
			} );
		} else if ( Type == GameTileType.Snowball ) {
			if ( mSwaps == 0 ) {
				mSpineAnim.PlayAnimation( "drop", false, null );
			} else {
				mSpineAnim.PlayAnimation( "drop2", false, null );
			}
		}
	}

	public virtual void DropHit(int fallDist, TileCascadeAction action){}

	public virtual void Arm()
	{
		mArmed = true;
	}

	/// <summary>
	/// Freezes the Spine animation at speed 0, shrinks and offsets it per type, and for LineClear,
	/// Box and ColorPurge pins it to a fixed time; for example, LineClear is scaled to 0.75 at time
	/// 2.0. Item and ItemStrong change only position and scale.
	/// </summary>
	protected virtual void SetTrap()
	{
		SetSprite();

		if (mSpineAnim != null) {
			mSpineAnim.SetSpeed(0);

			if (Type == GameTileType.LineClear) {
                mSpineAnim.GameObj.transform.localPosition = new Vector3(0, .1f, 0f);
                mSpineAnim.GameObj.transform.localScale = Vector3.one * 0.75f;
				mSpineAnim.SetAnimationTime( 2.0f );

			} else if (Type == GameTileType.Box) {
				mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0.08f, 0f);
				mSpineAnim.GameObj.transform.localScale = Vector3.one * 0.70f;
				mSpineAnim.SetAnimationTime(1.49f);
				
			} else if (Type == GameTileType.ColorPurge) {
				mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0.05f, 0f);
				mSpineAnim.GameObj.transform.localScale = Vector3.one * 0.7f;
				mSpineAnim.SetAnimationTime(3f);
				
			} else if (Type == GameTileType.Item) {
                mSpineAnim.GameObj.transform.localPosition = new Vector3(0f, 0f, 0f);
                mSpineAnim.GameObj.transform.localScale = Vector3.one * 0.75f;

            } else if (Type == GameTileType.ItemStrong) {
				mSpineAnim.GameObj.transform.localPosition = new Vector3(-0.05f, 0.05f, 0f);
				mSpineAnim.GameObj.transform.localScale = Vector3.one * 0.75f;

            }
		}
	}

	protected virtual void UnTrap()
	{
		SetSprite();

		RestoreSpineAnimation();
	}

	/// <summary>
	/// Undoes the trap adjustments: speed back to 1, local position to zero and scale to one.
	/// </summary>
	protected void RestoreSpineAnimation()
	{
		if (mSpineAnim != null) {
			mSpineAnim.SetSpeed( 1 );

			mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0,0);
			mSpineAnim.GameObj.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Keeps the current alpha so a fade from SetOpacity survives recolouring. Colour tile types
	/// get their own text colour, and all others get one fixed default.
	/// </summary>
	private void SetLetterColor()
	{
		float alpha = mLetterText.color.a;

		Color newColor = Utils.PSDColor(72, 57, 35, 255);
		if (Game.Instance.Tiles.IsColor(Type)) {
			newColor = Utils.GetTextColorForColorLetter(Type);
		}
		mLetterText.color = new Color(newColor.r, newColor.g, newColor.b, alpha);
	}

    /// <summary>
    /// Returns true when the tile is drawn by Spine. Seven types each map to a named prefab. If
    /// that prefab is already attached, the method returns at once; otherwise it fetches a pooled
    /// one, starts it and parents it under the control object. Any other type gives back a held
    /// animation to the pool and returns false.
    /// </summary>
    bool SetupSpineAnim()
    {
		// Unity's overloaded equality treats a destroyed component as null, so a destroyed tile
		// skips Spine setup.
		if (this == null || gameObject == null) {
			return false;
		}

		if( Type == GameTileType.ColorPurge)
        {
			if ( mSpineAnim != null && mSpineAnim.Name == "ButterflyPrefab" ) {
				return true;
			}

            mSpineAnim = SpineAnimManager.Instance.GetSpineAnim( "ButterflyPrefab", null, false );
			mSpineAnim.PlayAnimation( "idle", true, null );

		} else if (Type == GameTileType.Box)
        {
			if ( mSpineAnim != null && mSpineAnim.Name == "SunflowerPrefab" ) {
				return true;
			}

            mSpineAnim = SpineAnimManager.Instance.GetSpineAnim( "SunflowerPrefab", null, false );
			// Box plays its appear clip once, and then LoopAnimation switches to a looping idle.
			mSpineAnim.PlayAnimation( "appear", false, () => {
				LoopAnimation( "idle" );
			} );

        } else if (Type == GameTileType.LineClear)
        {
			if ( mSpineAnim != null && mSpineAnim.Name == "LineClearPrefab" ) {
				return true;
			}

			mSpineAnim = SpineAnimManager.Instance.GetSpineAnim( "LineClearPrefab", null, false );
			mSpineAnim.PlayAnimation( "appear", false, null );

        } else if (Type == GameTileType.Item)
        {
			if ( mSpineAnim != null && mSpineAnim.Name == "ShellPrefab" ) {
				return true;
			}

			mSpineAnim = SpineAnimManager.Instance.GetSpineAnim( "ShellPrefab", null, false );
			mSpineAnim.PlayAnimation( "idle", true, null );

        } else if (Type == GameTileType.ItemStrong)
        {
			if ( mSpineAnim != null && mSpineAnim.Name == "AcornPrefab" ) {
				return true;
			}

			mSpineAnim = SpineAnimManager.Instance.GetSpineAnim( "AcornPrefab", null, false );
			mSpineAnim.PlayAnimation( "idle", true, null );

        } else if (Type == GameTileType.Snowball)
        {
			if ( mSpineAnim != null && mSpineAnim.Name == "SnowballPrefab" ) {
				return true;
			}

			// Snowball and Blossom start paused at speed 0 on their first clip; Settle and
			// SpineSwap play their later clips.
			mSpineAnim = SpineAnimManager.Instance.GetSpineAnim( "SnowballPrefab", null, false );
			mSpineAnim.PlayAnimation( "drop", false, null );
			mSpineAnim.SetSpeed( 0f );

        } else if ( Type == GameTileType.Blossom ) {
			if ( mSpineAnim != null && mSpineAnim.Name == "BlossomPrefab" ) {
				return true;
			}

			mSpineAnim = SpineAnimManager.Instance.GetSpineAnim( "BlossomPrefab", null, false );
			mSpineAnim.PlayAnimation( "settle2", false, () => {
				mSpineAnim.PlayAnimation( "idle", false, null );
			} );
			mSpineAnim.SetSpeed( 0.0f );

        } else {
			if ( mSpineAnim != null ) {
				SpineAnimManager.Instance.ReturnSpineAnim( mSpineAnim );
				mSpineAnim = null;
			}

			return false;
		}

		// Returns true even without a control object; parenting, hiding the letter and setting
		// depth happen only when one exists.
		if ( mSpineAnim != null ) {
			GameObject obj = ControlObj;
			if ( ControlObj != null ) {
				mSpineAnim.GameObj.transform.SetParent( ControlObj.transform, false );
				mSpineAnim.GameObj.transform.position = this.transform.position;
				mSpineAnim.GameObj.transform.localScale = Vector3.one;
				mSpineAnim.GameObj.SetActive( true );

				mLetterRenderer.gameObject.SetActive( false );
				SetDepth();
			}
			return true;
		}

        return false;
    }

    /// <summary>
    /// Does the same attachment as SetupSpineAnim but for an animation already assigned, and also
    /// hides the static tile and shadow. It uses ControlObj and TileObj without null checks.
    /// </summary>
    protected void InitializeSpine()
    {
        if (mSpineAnim == null) { return; }

        SetDepth();

        mSpineAnim.GameObj.transform.SetParent(ControlObj.transform, false);
        mSpineAnim.GameObj.transform.position = this.transform.position;
        mSpineAnim.GameObj.transform.localScale = Vector3.one;
        mSpineAnim.GameObj.SetActive(true);

        mLetterRenderer.gameObject.SetActive(false);
        TileObj.SetActive(false);
        Shadow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Used as the completion step after Box's appear clip; Reset runs before the looping play
    /// starts.
    /// </summary>
    private void LoopAnimation(string s)
    {
		mSpineAnim.Reset();
        mSpineAnim.PlayAnimation(s, true, null);
    }
}
