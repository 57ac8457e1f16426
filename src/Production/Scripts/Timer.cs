using System;

// A pending Wait.For call. Setting Active to false cancels it.
public class Timer
{
    public bool Active;
    public float Remaining;
    public bool Unscaled;
    public Action OnComplete;

    public Timer(float delay, Action onComplete, bool unscaled)
    {
        Active = true;
        Remaining = delay;
        Unscaled = unscaled;
        OnComplete = onComplete;
    }
}
