/*
 * A hint arrow object fades its child sprites in and out and removes itself after five seconds. It
 * also removes itself as soon as a Move or EndGame signal arrives. Start subscribes to both
 * signals, and OnDestroy unsubscribes, so the object lives only as long as the hint stays
 * relevant.
 */
using System;
using UnityEngine;

/// <summary>
/// Shows a growing arrow to the player showing which pieces can move.
/// Removes itself in a few seconds so that it doesn't clutter the grid.
/// </summary>
public class HintController : MonoBehaviour
{
    private float LifeSpan;
    private float Life;
    private SpriteRenderer[] MySprite;

    private void Start()
    {
        LifeSpan = 5.0f;
        Life = 0.0f;
        MySprite = gameObject.GetComponentsInChildren<SpriteRenderer>();
        Signal.AddListener<Move>(SigType.Move, HandleMove, true);
        Signal.AddListener(SigType.EndGame, HandleEnd, true);
    }

    public void Initialize(PotentialMatch pm)
    {
    }

	private void Update()
	{
		Life += Time.deltaTime;
        float K = Mathf.Sin(Life * 2.0f);
        // Alpha swings between 0.33 (sin = -1) and about 0.997 (sin = 1), repeating every π
        // seconds, so the sprites never fully disappear.
        K = (K + 1.0f) / 3.0f + (0.33f);
        for (int i = 0; i < MySprite.Length; ++i)
        {
            Color C = MySprite[i].color;
            MySprite[i].color = new Color(C.r, C.g, C.b, K);
        }
        
        if (Life > LifeSpan)
        {
            Life = 0.0f;
            // Destroying the object triggers OnDestroy, which removes the signal listeners.
            GameObject.Destroy(gameObject);     
        }
	}

    private void OnDestroy()
    {
        Signal.RemoveListener<Move>(SigType.Move, HandleMove);
        Signal.RemoveListener(SigType.EndGame, HandleEnd);
            
    }

    private void HandleMove(Move m)
    {
        GameObject.Destroy(gameObject);
    }

    public void HandleEnd()
    {
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Rotate adds to the current rotation about z, with "up" as the unrotated pose; calling this
    /// more than once accumulates the turns.
    /// </summary>
    public void SetDirection(Direction dir)
    {
        // up
        if (dir.Equals(new Direction(0, 1)))
        { 
        }
        // right
		else if (dir.Equals(new Direction(1, 0)))
        {
            gameObject.transform.Rotate(new Vector3(0, 0, 90));
        }
        // down
		else if (dir.Equals(new Direction(0, -1)))
        {
            gameObject.transform.Rotate(new Vector3(0, 0, 180));
        }
        // left
		else if (dir.Equals(new Direction(-1, 0)))
        {
            gameObject.transform.Rotate(new Vector3(0, 0, 270));
        }
    }
}
