/*
 * Resolves the effect of one or two activated boost tiles. The combo type picks a handler from a
 * delegate table keyed by name. Each handler plays its visual and audio effects, destroys the
 * tiles on the board and calls End: at once, after a fixed wait, or from a tween or animation
 * callback. Both tiles are looked up from grid indices at construction, so they reflect the board
 * at that moment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ComboRemoveAction : BaseAction
{
        //Dictionary of what function to call for each combo. the string is the name of the combo and the action is the function that handles it.
    public Dictionary<string, Action> Actions = new Dictionary<string, Action>();

    /// <summary>
    /// Member names must match the SetActions keys exactly, because lookup uses Combo.ToString();
    /// for example DoubeLineClearCombo looks up the key "DoubeLineClearCombo".
    /// </summary>
    public enum Type
    {
        DoublePurgeCombo,
        PurgeLineClearCombo,
        PurgeBombCombo,
        PurgeColorLineClearCombo,
        BombColorLineClearCombo,
        BombLineClearCombo,
        DoubleBombCombo,
        DoubeLineClearCombo,
        DoubleColorLineClearCombo,
        LineClearColorLineClearCombo,
        SimplePurge,
        SimpleBomb,
        SimpleLineClear,
    }


        //the index of the gametile in the center of the combination.
    public int Center;
        //index of the non-center position.
    public int Other;
    /// <summary>
    /// Selects which handler Start dispatches to.
    /// </summary>
    public Type Combo;
    public GameTile CenterTile;
    public GameTile OtherTile;
    
    /// <summary>
    /// Duration passed to the butterfly effect, read only by PurgeBombCombo; it defaults to 0 when
    /// the constructor gets no time.
    /// </summary>
    public float Time;

    //constructor

    public ComboRemoveAction(int center, int other, Type combo, Action endAction = null, float time = 0)
    {
        Time = time;
        Center = center;
        Other = other;
        Combo = combo;

        // Either lookup may give null; the handlers check for this and end early instead of
        // touching a missing tile.
        CenterTile = Globals.Grid.GetGameTileAt(Center);
        OtherTile = Globals.Grid.GetGameTileAt(Other);

        EndCallback = endAction;
        // The table is built per instance, so each delegate is bound to this action's captured
        // tiles.
        SetActions();
				
    }


    public void SetActions()
    {
        // Clearing first lets SetActions run again, since Dictionary.Add throws on a duplicate
        // key.
        Actions.Clear();
        Actions.Add("DoublePurgeCombo",new Action(DoublePurgeCombo));
        Actions.Add("PurgeLineClearCombo",new Action(PurgeLineClearCombo));
        Actions.Add("PurgeBombCombo",new Action(PurgeBombCombo));
        Actions.Add("PurgeColorLineClearCombo",new Action(PurgeColorLineClearCombo));
        Actions.Add("BombColorLineClearCombo",new Action(BombColorLineClearCombo));
        Actions.Add("BombLineClearCombo",new Action(BombLineClearCombo));
        Actions.Add("DoubleBombCombo",new Action(DoubleBombCombo));
        Actions.Add("DoubeLineClearCombo",new Action(DoubeLineClearCombo));
        Actions.Add("DoubleColorLineClearCombo",new Action(DoubleColorLineClearCombo));
        Actions.Add("LineClearColorLineClearCombo",new Action(LineClearColorLineClearCombo));
	Actions.Add("SimplePurge", new Action(SimplePurge));
	Actions.Add("SimpleBomb", new Action(SimpleBomb));
	Actions.Add("SimpleLineClear", new Action(SimpleLineClear));

    }


    public override bool Start()
    {
        // Stops any running cascade animation on the tiles before the combo tweens start moving or
        // scaling them.
        if (CenterTile != null) {
            CenterTile.StopCurrentCascadeAnimationOnly();
        }
        if (OtherTile != null) {
            OtherTile.StopCurrentCascadeAnimationOnly();
        }
					
        // The base start runs before dispatch, so an End that a handler calls synchronously always
        // comes after it.
        base.Start();
        // Dispatch by enum name; a name with no entry would make the indexer throw
        // KeyNotFoundException, which is the case CanStart checks.
        Actions[Combo.ToString()]();
        return true;
    }


    public override void End()
    {
        base.End();
    }

    /// <summary>
    /// No per-frame work: every handler finishes through a wait, a tween or an animation callback.
    /// </summary>
    public override void ActiveUpdate()
    {
    }

        //call this from the main logic to determine if we should even run the action.
    public override bool CanStart ()
    {
        // True for every Type member, since SetActions adds a key for each of the thirteen.
        return Actions.ContainsKey(Combo.ToString());
    }
	

    public void DoublePurgeCombo()
    {
        // Pair combos need both tiles; if either is missing, the action ends without any effects.
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
        Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
        Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);
        // The butterfly effect is centered on the center tile's index and uses a fixed 5-second
        // duration here, unlike PurgeBombCombo, which uses Time.
        GameObject go = ResourceManager.Create("BigButterflyEffect");
        BigButterflyEffect butterflyEffect = go.GetComponent<BigButterflyEffect>();
				
        float time = 5;
        butterflyEffect.Initialize(CenterTile.Index, time);
        // Ends immediately; the spawned effect runs on by itself.
        End();
    }

    public void PurgeLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
        Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
        Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

        // Keeps the action open for 0.25 s before ending; this handler spawns no effect of its
        // own.
        Wait.For(0.25f, End);
    }

    public void PurgeBombCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
        Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
        Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);
        GameObject obj = ResourceManager.Create("BigButterflyEffect");
        BigButterflyEffect effect = obj.GetComponent<BigButterflyEffect>();
        // Duration comes from the constructor's time argument, so the default passes 0.
        effect.Initialize(CenterTile.Index, Time);
        End();
    }

    public void PurgeColorLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
        // Only one tile is destroyed: the center tile if it is ColorPurge, otherwise the other
        // tile whatever its type. For example, center LineClear with other ColorPurge destroys the
        // other tile.
        if (CenterTile.Type == GameTileType.ColorPurge)
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
        else
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

        // Waits 0.95 s, the longest delay any handler uses before calling End.
        Wait.For(0.95f, End);
    }

    public void BombColorLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
						
        // The burst is left unrotated if either tile has BoostType.Vert; otherwise it is turned 90
        // degrees about Z.
        bool vert = (CenterTile.Boost == BoostType.Vert || OtherTile.Boost == BoostType.Vert);
		GameObject FX = ResourceManager.Create ("Sunflower_LineClear_Burst", Globals.Grid.GetPositionOf (CenterTile.Index));
		if (!vert) {
			FX.transform.eulerAngles = new Vector3 (0,0,90); 
		}
		// The burst object is destroyed 2 s later, on its own timer, independent of the action
		// ending at 0.25 s.
		Wait.For (2f, () => {
			ResourceManager.Destroy (FX);
		});
		Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
        Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

        Wait.For(0.25f, End);
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionSunflowerLineClear");
    }

    public void BombLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
		// The combo effect is removed after 3 s by its own timer.
		GameObject FX = ResourceManager.Create("FlowerSun_Combo",CenterTile.gameObject.transform.position);
		Wait.For (3, () => {
			UnityEngine.Object.Destroy(FX);
		});
        // Tiles are destroyed, and the action ends, only when this sequence completes: after the
        // 0.35 s scale to 1.5x.
        TweenSequence seq = Tween.CreateSequence("grow", CenterTile.gameObject,() => 
			{
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);
						End();
        });
		
        seq.AddClip(Tween.ScaleTo (Vector3.one* 1.5f, 0.35f, EaseType.EaseOutBack));
        seq.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionSunflowerFlower");

    }

    public void DoubleBombCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
        // Raises the center sprite's sorting order so it draws above neighbouring tiles while it
        // scales up to 2.5x.
        CenterTile.TileObj.GetComponent<SpriteRenderer>().sortingOrder = 1100;
        TweenSequence seq = Tween.CreateSequence("Bomb", CenterTile.gameObject, () => {
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);
        });
        seq.AddClip(Tween.ScaleTo(Vector3.one* 2.5f, 0.5f, EaseType.EaseInBack));
        seq.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionDoubleBomb", 0, null);
        // End is scheduled at 0.25 s, while the 0.5 s tween is still running; tile destruction
        // comes later, from the tween's completion callback.
        Wait.For(0.25f, End);
    }
		
    public void DoubeLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
        // Spawns the cross-clear effect at the center index before the center tile starts its 0.4
        // s scale to 3x.
        GameObject go = ResourceManager.Create("TrippleCrossClearEffect");
        TrippleCrossClearEffect crossEffect = go.GetComponent<TrippleCrossClearEffect>();
        crossEffect.Initialize(CenterTile.Index);
        CenterTile.TileObj.GetComponent<SpriteRenderer>().sortingOrder = 1100;
        TweenSequence seq = Tween.CreateSequence("Flower", CenterTile.gameObject, () => 
			{
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);
        });

        seq.AddClip(Tween.ScaleTo(Vector3.one*3, 0.4f, EaseType.EaseInBack));
        seq.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionDoubleFlower");
        // Ends right after the tween starts; both tiles are destroyed later, in its completion
        // callback.
        End();
    }


    public void DoubleColorLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
        // Tween targets are relative to the tile's scale at start, so the pulse shrinks to 0.8x
        // and then grows to 1.25x of that.
        Vector3 origScale = CenterTile.gameObject.transform.localScale;
				
        GameObject vert = ResourceManager.Create ("LineClearEffect");
        // The vertical effect sits at the center tile's x and at minus half the board height; a
        // board 8 units tall puts it at y = -4.
        vert.transform.position = new Vector3(CenterTile.gameObject.transform.position.x, -Globals.Grid.BoardDimensions.y*0.5f, CenterTile.gameObject.transform.position.z);

        vert.GetComponent<LineClearEffect>().Activate(false, CenterTile.gameObject.transform.position, CenterTile.Type); 

        GameObject horz = ResourceManager.Create ("LineClearEffect");
        // The horizontal effect sits at half the board width on x and on the center tile's y. It
        // takes its color from OtherTile, while the vertical one uses CenterTile.
        horz.transform.position = new Vector3(Globals.Grid.BoardDimensions.x*0.5f, CenterTile.gameObject.transform.position.y,CenterTile.gameObject.transform.position.z);  
        horz.GetComponent<LineClearEffect>().Activate(true, OtherTile.gameObject.transform.position, OtherTile.Type);

        // End is called only from this sequence's completion, after the 0.15 s and 0.3 s clips,
        // about 0.45 s after start.
        TweenSequence vSeq = Tween.CreateComp("RemoveVert").AddSequence(CenterTile.gameObject,() => 
			{
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);
						End();
        });

        vSeq.AddClip(Tween.ScaleTo(origScale * 0.80f, 0.15f, EaseType.EaseOutQuad));
        vSeq.AddClip(Tween.ScaleTo(origScale * 1.25f, 0.3f, EaseType.EaseInOutQuad));

        vSeq.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionLineClear");
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionColumnClear");

    }



    public void LineClearColorLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }
        BoostType orientation = BoostType.Normal;
        GameTileType color = GameTileType.None;
        // If OtherTile has BoostType.Cross, CenterTile supplies orientation and color; in every
        // other case OtherTile does.
        if (OtherTile.Boost == BoostType.Cross)
        {
            orientation = CenterTile.Boost;
            color = CenterTile.Type;
        }
        else
        {
            orientation = OtherTile.Boost;
            color = OtherTile.Type;
        }
        GameObject go = ResourceManager.Create("TrippleSingleCrossEffect");
        TrippleSingleCrossEffect crossEffect = go.GetComponent<TrippleSingleCrossEffect>();
        // The effect is treated as horizontal only when the orientation is exactly BoostType.Horz;
        // any other value, Normal included, counts as not horizontal.
        crossEffect.Initialize(CenterTile.Index, orientation == BoostType.Horz, color);

        //Sounds
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionFlowerLineClear");

        // Both tiles are removed, and the action ends, 0.4 s after the effect starts.
        Wait.For(0.4f, () => {
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);
						End();
        });
    }

    public void SimplePurge()
    {
		Logger.Log("----- Aplying Simple Purge.", Logger.Level.DEBUG);
        // Single-tile combos check only CenterTile.
        if (CenterTile == null)
        {
            End();
            return;
        }

        GameObject Particle = ResourceManager.Create("ColoredButterfly");
        ColoredButterfly Anim = Particle.GetComponentInChildren<ColoredButterfly>();
        // The butterfly's completion callback destroys the tile through the current level's board,
        // using the stored Center index rather than CenterTile.Index.
        Anim.Initialize(GameTileType.ColorPurge, CenterTile.TileObj.transform.position, 
    		() => 
    			{
                Game.Instance.CurrentLevel.Board.DestroyTileObject(CenterTile, Center, true);
    			End();
                }
        );
        Anim.Play(1);

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionButterfly", 0, null);
    }

    public void SimpleBomb()
    {
        // The position comes from the grid index, so this handler still plays its burst when there
        // is no center tile; it only skips the destroy.
        Vector3 pos = Globals.Grid.GetPositionOf(Center);
        if (CenterTile != null) {
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
        }
        // The Spine animation plays "burst" once. When it finishes, the animation is returned to
        // SpineAnimManager and the particle burst is destroyed.
        SpineAnim anim = SpineAnimManager.Instance.GetSpineAnim("SunflowerPrefab");
        anim.Loop(false);
        GameObject ptcl = ResourceManager.Create("Sunflower_ParticleBurst", pos);
        anim.GameObj.transform.position = pos;
        anim.PlayAnimation("burst", false, () => 
            {
                SpineAnimManager.Instance.ReturnSpineAnim(anim);
                ResourceManager.Destroy(ptcl);
            }
        );
        // End runs right away; cleanup happens in the animation's own callback.
        End();
		AudioManager.Instance.PlayCue("Audio/Cues/ReactionBomb", 0, null);
    }

    public void SimpleLineClear()
    {
        if (CenterTile == null)
        {
            End();
            return;
        }
        // The position is captured before the tween, so the disappear animation plays where the
        // tile was.
        Vector3 sunPos = Globals.Grid.GetPositionOf(Center);
        TweenSequence seq = Tween.CreateSequence("Bounce", CenterTile.gameObject, 
         () => {
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
            SpineAnim anim = SpineAnimManager.Instance.GetSpineAnim("LineClearPrefab");
            anim.GameObj.transform.position = sunPos;
            anim.GameObj.transform.localScale = Vector3.one*1.75f; 
            anim.GameObj.SetActive(true);
            anim.PlayAnimation("disappear", false, () 
                => 
                    {
                    SpineAnimManager.Instance.ReturnSpineAnim(anim);
                    });
            // End runs inside the sequence's completion, about 0.35 s after the bounce starts,
            // while the disappear animation keeps playing.
            End();
        });
        // Targets come from the game's grid dimensions. For example, (1.2, 1.2) gives x and y of
        // 0.6 and then 1.44, while z goes to 0.5 and then 1.2.
        Vector3 endScale = new Vector3(Game.Instance.GridDimensions.x, Game.Instance.GridDimensions.y, 1);
        seq.AddClip(Tween.ScaleTo(endScale * 0.5f, 0.15f, EaseType.EaseOutQuad));
        // The comet effect starts when the second, growing clip begins, and it targets OtherTile's
        // index.
        seq.AddClip(Tween.ScaleTo(endScale * 1.2f, 0.2f, EaseType.EaseInQuad).SetOnStart( () => 
        {
            GameObject go = ResourceManager.Create("CrossCometEffect");
            CrossCometEffect cometEffect = go.GetComponent<CrossCometEffect>();
            cometEffect.Initialize(OtherTile.Index);
        }));
        seq.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionFlower", 0, null);
    }


}
