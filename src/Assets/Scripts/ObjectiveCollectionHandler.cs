using System;
using UnityEngine;

/// <summary>
/// On a collect effect: counts it on its objective, flies it to the objective's counter under the board, tells the
/// objectives it arrived and removes itself.
/// </summary>
public class ObjectiveCollectionHandler : MonoBehaviour
{
    public float FlyTime = 0.8f;

    private ObjectiveType mType;
    private Action mOnDone;
    private Vector3 mStart;
    private Vector3 mTarget;
    private float mTicker;
    private bool mFlying = false;

    public void Activate(ObjectiveType type, Action onDone = null)
    {
        mType = type;
        mOnDone = onDone;
        mStart = transform.position;
        mTarget = Game.Instance.CurrentLevel.Goals.ObjectiveControl.GetObjectiveIndicatorPosition(type);
        mTicker = 0f;
        mFlying = true;
        // counted as it sets off (the actions that start it end right after: a last move's check sees the objective met)
        Game.Instance.CurrentLevel.Goals.ObjectiveCollected(type, 1);
    }

    void Update()
    {
        if (!mFlying)
        {
            return;
        }
        mTicker += Time.deltaTime;
        float t = Mathf.Clamp01(mTicker / FlyTime);
        transform.position = Vector3.Lerp(mStart, mTarget, t * t);
        if (t < 1f)
        {
            return;
        }

        mFlying = false;
        if (Game.Instance.CurrentLevel != null)
        {
            Game.Instance.CurrentLevel.Goals.ObjectiveParticleArrived(mType);
        }
        Action done = mOnDone;
        mOnDone = null;
        if (done != null)
        {
            done();
        }
        Destroy(gameObject);
    }
}
