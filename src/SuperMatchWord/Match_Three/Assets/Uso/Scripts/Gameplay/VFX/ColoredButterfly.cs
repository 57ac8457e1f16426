/*
 * Shows a butterfly sprite chosen by tile colour, drifts it upward with a side-to-side wobble,
 * then runs a one-shot callback and destroys itself. Initialize sets the sprite, start point and
 * callback, and Play sets the length and starts the flight. Update moves the butterfly each frame
 * and does nothing before Play.
 */
using System;
using UnityEngine;

/// <summary>
/// A butterfly of a tile's colour that flutters up off the board, then reports back and goes away.
/// </summary>
public class ColoredButterfly : MonoBehaviour
{
    public float FlightTime = 0.8f;
    public float Rise = 2.0f;

    private GameTileType mColor;
    private Action mOnDone;
    private Vector3 mStart;
    private float mTicker;
    private float mDuration;
    private bool mFlying = false;

    public void Initialize(GameTileType color, Vector3 pos, Action onDone)
    {
        mColor = color;
        mOnDone = onDone;
        mStart = pos;
        transform.position = pos;
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            // The sprite name is the colour's enum name plus "_Butterfly"; the sprite is left
            // unchanged if the object has no SpriteRenderer.
            sprite.sprite = ResourceManager.GetSprite(color.ToString() + "_Butterfly");
        }
    }

    public void Play(int flights)
    {
        mTicker = 0f;
        // Flight length scales with the flight count, and counts below 1 count as 1: with the
        // default 0.8, Play(0) and Play(1) last 0.8 s and Play(3) lasts 2.4 s.
        mDuration = Mathf.Max(1, flights) * FlightTime;
        mFlying = true;
    }

    void Update()
    {
        if (!mFlying)
        {
            return;
        }
        mTicker += Time.deltaTime;
        float t = Mathf.Clamp01(mTicker / mDuration);
        // Height grows linearly to Rise, and sin(t·4π)·0.3 makes two full swings of ±0.3 over the
        // flight. At t = 0.125 the offset is (0.3, 0.25) with the default Rise of 2.
        transform.position = mStart + new Vector3(Mathf.Sin(t * Mathf.PI * 4f) * 0.3f, Rise * t, 0f);
        if (t < 1f)
        {
            return;
        }

        mFlying = false;
        Action done = mOnDone;
        // The callback is cleared before it is invoked, so it runs at most once.
        mOnDone = null;
        if (done != null)
        {
            done();
        }
        // If the butterfly sits under a parent, the whole parent object is removed, not just the
        // butterfly.
        Destroy(transform.parent != null ? transform.parent.gameObject : gameObject);
    }
}
