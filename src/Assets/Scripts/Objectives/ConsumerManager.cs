/*
 * Routes cleared water tiles to registered consumer obstacles and keeps count of water drops still
 * on their way to a consumer. ConsumeTile picks the nearest available consumer. If it finds one,
 * it raises mProcessing, grows the consumer and tweens a drop effect toward it. When the tween
 * completes, EndConsumeTile lowers the count, feeds the consumer and may report out-of-moves,
 * settle the board, or stop water spawning once every consumer's flowers are used up. Without a
 * consumer, the effect just splashes where the tile was.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class ConsumerManager
{
    public bool Active { get { return mConsumers.Count > 0; } }
    /// <summary>
    /// True while at least one drop tween started by ConsumeTile has not yet reached
    /// EndConsumeTile.
    /// </summary>
    public bool Processing { get { return mProcessing > 0; } }
    /// <summary>
    /// Asks each consumer for its own Processing flag and returns on the first true one. It is
    /// separate from the in-flight count behind Processing.
    /// </summary>
    public bool ConsumerProcessing
    {
        get
        {
            bool active = false;

            for( int i = 0; i < mConsumers.Count; ++i)
            {
                if( mConsumers[i].Processing )
                {
                    active = true;
                    break;
                }
            }

            return active;
        }
    }

    private int mProcessing;
    private List<ConsumerObstacle> mConsumers = new List<ConsumerObstacle>();

    public ConsumerManager()
    {
    }

    public void Initialize(LevelData data)
    {
    }

    public void Terminate()
    {
        mConsumers.Clear();
    }

	public void RegisterConsumer(ConsumerObstacle consumer)
    {
        this.mConsumers.Add(consumer);
    }


    /// <summary>
    /// Removes only the first matching entry, so a consumer registered twice stays in the list
    /// once.
    /// </summary>
    public void UnregisterConsumer(ConsumerObstacle consumer)
    {
        for(int i = 0; i < this.mConsumers.Count; ++i)
        {
            if(this.mConsumers[i] == consumer)
            {
                this.mConsumers.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// The sound and the first achievement fire for every water tile, whether or not a consumer
    /// exists.
    /// </summary>
    public void ConsumeTile(GameTile tile)
    {
        if( tile.Type != GameTileType.Water )
            return;

        ConsumerObstacle co = this.FindClosestConsumer(tile);
        AudioManager.Instance.PlayCue("Audio/Cues/TileWaterDrop", 0, true);

        GameCenterManager.Instance.IncrementAndReportProgress("<ACHIEVEMENT_ID_CONSUME_WATER>");

        if ( co != null )	
		{
			// Raised before the tween starts, so Processing stays true until EndConsumeTile lowers
			// it.
			this.mProcessing++;

            GameCenterManager.Instance.IncrementAndReportProgress("<ACHIEVEMENT_ID_CONSUME_WATER_OBSTACLE>");

            co.AddGrowth();

            GameObject obj = ResourceManager.Create("WaterConsumedEffect", tile.transform.position);

            WaterDropEffect water = obj.GetComponent<WaterDropEffect>();

            water.Burst();

            TweenComp tween = Tween.CreateComp("WaterConsumerAnimation");

            TweenSequence moveSeq = tween.AddSequence(obj, null, 0f);
            moveSeq.AddClip(Tween.MoveTo(co.gameObject.transform.position, 1f, EaseType.Linear, 0f, false));

            // A second sequence on the same object, with its last flag set, moves up one unit and
            // then down one unit over a total of one second, running next to the one-second move
            // toward the consumer.
            TweenSequence burseSeq = tween.AddSequence(obj, null, 0f);
            burseSeq.AddClip(Tween.MoveTo(new Vector3(0f, 1f, 0f), 0.5f, EaseType.EaseOutCubic, 0f, true));
            burseSeq.AddClip(Tween.MoveTo(new Vector3(0f, -1f, 0f), 0.5f, EaseType.EaseInCubic, 0f, true));

            // The closure keeps this drop's effect and consumer, so each tween finishes against
            // its own target.
            tween.OnComplete = delegate()
            {
                this.EndConsumeTile(water, co);
            };

            tween.Play();
        }
        else
        {
            Logger.Log("There is no consumer for this water tile", 1, LogTag.Default);
            GameObject obj = ResourceManager.Create("WaterConsumedEffect", tile.transform.position);

            WaterDropEffect water = obj.GetComponent<WaterDropEffect>();

            water.Splash();
        }
    }

    private void EndConsumeTile(WaterDropEffect water, ConsumerObstacle co)
    {
        co.ConsumeTiles(1);
            
        water.Splash();

        this.mProcessing--;

        // Out-of-moves is reported only when no drops remain in flight and no moves are left, and
        // never in Speed mode. The count is clamped to zero first.
        if (this.mProcessing <= 0 && Game.Instance.CurrentLevel.Goals.MovesRemaining <= 0 && Game.Instance.CurrentLevel.Data.Mode != LevelModeType.Speed)
        {
            this.mProcessing = 0;
            Game.Instance.CurrentLevel.Goals.HandlePreFail(FailType.OutOfMoves, LetterType.None);
        }

        // The board counts as settled only when no drops are in flight, this consumer is idle and
        // no moves are possible.
        if (this.mProcessing <= 0 && !co.Processing && Game.Instance.MovesManager.PossibleMovesCount == 0)
        {
            this.mProcessing = 0;
            Game.Instance.PriorityHandleBoardSettled();
        }

        if( this.ReachedAllConsumerGoals() )
        {
            Logger.Log("All Water goals reached", 1, LogTag.Default);
            CascadeUtil.RemoveTileTypeFromTileList(GameTileType.Water);
        }
    }

    /// <summary>
    /// Returns true for an empty consumer list.
    /// </summary>
    private bool ReachedAllConsumerGoals()
    {
        bool reached = true;

        for( int i = 0; i < this.mConsumers.Count; ++i)
        {
            if( this.mConsumers[i].FlowersRemaining > 0 )
            {
                reached = false;
                break;
            }
        }

        return reached;
    }

    /// <summary>
    /// Collects the indices of available consumers and returns null when there are none. It
    /// compares the Euclidean length of each grid difference and keeps the earliest on ties.
    /// Example: offsets (3,4) and (1,1) give 5 and about 1.41, so the second consumer wins.
    /// </summary>
    private ConsumerObstacle FindClosestConsumer(GameTile tile)
    {
        List<int> available = new List<int>();

        for ( int i = 0; i < this.mConsumers.Count; ++i )
        {
            if( this.mConsumers[i].Available )
                available.Add(i);
        }

        if ( available.Count == 0 )
            return null;

        if ( available.Count == 1 )
            return this.mConsumers[available[0]];

        Direction diff = Globals.Grid.GetDifferenceBetween(this.mConsumers[available[0]].Index, tile.Index);
        float distance = Vector2.Distance(Vector2.zero, new Vector2(diff.x, diff.y));
        int closest = 0;

        for(int i = 0; i < available.Count; ++i)
        {
            Direction diff2 = Globals.Grid.GetDifferenceBetween(this.mConsumers[available[i]].Index, tile.Index);
            float distance2 = Vector2.Distance(Vector2.zero, new Vector2(diff2.x, diff2.y));

            if ( distance2 < distance )
            {
                distance = distance2;
                closest = i;
            }
        }

        return this.mConsumers[available[closest]];
    }
}
