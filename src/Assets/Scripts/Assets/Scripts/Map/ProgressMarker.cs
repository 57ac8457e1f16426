/*
 * A progress or goal marker on the map. Initialize picks one of two looks. Themed goal markers
 * hide the white slice and Marker and keep the collider under Container. All other markers spin
 * the white slice and hide the glow. The showcase scales Marker to 1.2 and back to 1, and the
 * running sequence is kept so KillExistingShowcase can stop it. FocusSelect is refused while
 * locked; otherwise it sends a signal and hands this marker to the map manager's progress
 * sequence.
 */
using UnityEngine;

public class ProgressMarker : BaseMapMarker
{
	public GameObject Marker;
	public GameObject Glow;
	public GameObject WhiteSlice;

	public bool Spin;

	private TweenSequence mShowcaseSequence;

	private void Start()
	{
	}

	private void Update()
	{
		if (Spin)
        {
			// Spins at 90 degrees per second about y, independent of frame rate.
			float angle = Time.deltaTime * 90;
			WhiteSlice.transform.Rotate(new Vector3(0, angle, 0));
		}
	}

	#region Interface
	public override void Initialize(ProgressPoint data, int areaOrder, float percent)
	{
		base.Initialize(data, areaOrder, percent);

		MarkerType = MapMarkerType.Progress;

		mVisible = true;

		if (mData.Theme != 0 && mData.Goal)
		{
			WhiteSlice.SetActive(false);

			// The collider is re-parented before Marker is deactivated so it stays active and
			// selectable.
			Collider.transform.SetParent(Container.transform);
			Marker.SetActive(false);
		}
		else
        {
			Spin = true;
			Glow.SetActive(false);
		}

		SetInitialized();

		SetTheme(data.Theme);

		// The lock state is taken from the data, and the marker then starts hidden through the
		// base Hide.
		mLocked = data.Locked;
		Hide(0, 0);
	}

	public override void EnterLocked()
	{
	}

	public override void EnterLockedThemed()
    {
	}

	public override void EnterActive()
	{
	}

	public override void EnterCompleted()
	{
	}

	public override void EnterInitialized()
	{
	}

	public override void LeaveLocked()
	{
	}

	public override void LeaveLockedThemed()
    {
	}

	public override void LeaveActive()
	{
	}

	public override void LeaveCompleted()
	{
	}

	public override void LeaveInitialized()
	{
	}

	public override void HideShowcase(float delay)
	{
		mShowcaseSequence = Tween.CreateSequence("showcase", Marker, EndHideShowcase, 0);
		mShowcaseSequence.AddClip(Tween.ScaleTo(Vector3.one * 1f, 0.35f, EaseType.EaseInBack, 0));
		mShowcaseSequence.Play();
	}

	public override void ShowShowcase(float delay)
	{
		// Goal markers never grow during a showcase.
		if (mData.Goal)
        {
			return;
        }

		mShowcaseSequence = Tween.CreateSequence("showcase", Marker, EndShowShowcase, 0);
		mShowcaseSequence.AddClip(Tween.ScaleTo(Vector3.one * 1.2f, 0.35f, EaseType.EaseInBack, 0));
		mShowcaseSequence.Play();
	}

	private void EndHideShowcase()
    {
		// Clearing the reference when a sequence ends stops KillExistingShowcase from killing a
		// finished sequence.
		mShowcaseSequence = null;
	}

	private void EndShowShowcase()
    {
		mShowcaseSequence = null;
	}

	public void KillExistingShowcase()
    {
		if (mShowcaseSequence != null)
		{
			mShowcaseSequence.ForceKill();
			mShowcaseSequence = null;
		}
	}

	public override void FocusSelect()
    {
		if (mLocked)
		{
			Logger.Log("Cannot select Level Progress Marker: " + mData.Pie + " , " + mData.Slice + " - Complete all levels first", 2, LogTag.Default);
			return;
		}

		Signal.Send(SigType.GoalMarkerSelected);

		Game.Instance.CurrentMapManager.PlayProgressSequence(this);
	}

	private void CalculateLockedState()
    {
	}
	#endregion
}
