/*
 * Each touch moves this object along the next iTween path, named Level1, Level2 and so on, and
 * touches within half a second of the last move are ignored.
 */
using UnityEngine;

public class PathAdvance : MonoBehaviour {

	private float mLastMouseDown;

	public float mClickDelay = 0.5f;
	public float mLerpTime = 1.0f;

	private int mPathUsed = 1;

	// Use this for initialization
	void Start () {
		Signal.AddListener<Vector2>(SigType.TouchDown, Touched, true);
	}
	
	void Touched<Vector2>(Vector2 touchVector)
	{
		if(Time.time > mLastMouseDown + 0.5)
		{
			if(iTweenPath.GetPath("Level" + mPathUsed) == null)
				return;

			// The post-increment makes the next touch use the next path number.
			iTween.MoveTo(this.gameObject, iTween.Hash("path", iTweenPath.GetPath("Level" + mPathUsed++),"time",1));
			mLastMouseDown = Time.time;
		}
	}
}
