using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Road made of a long straight, a right curve, a short straight and a left curve. It fills the
/// road graphics by progress and maps progress to a point on the road.
/// </summary>
public class RoadController : DialogController 
{
	public List<Image> LongStraight;

	public Image RightCurve;

	public List<Image> ShortStraight;

	public Image LeftCurve;

	public int SegmentNumber;

	public float Height;

	public GameObject Tracker;

	//lengths. Must be constants, as the road's shape is defined in the graphics
	private float mRoadLength = 649.0f;//hard coded also in chapter map, yeah i know...!!!!!

	/// <summary>
	/// 169 + 220 + 40 + 220 = 649, which must equal mRoadLength and pathLength.
	/// </summary>
	private float road1 = 169.0f;
	private float road2 = 220.0f;
	private float road3 = 40.0f;
	private float road4 = 220.0f;

	/// <summary>
	/// Radius of both curves. Since 220 / 70 ≈ 3.14 rad, each curve turns about half a circle.
	/// </summary>
	private float circleR = 70.0f;
	private float angle = 0.41887903f; // 24 degrees

	public override bool Initialize(string name) 
	{
		base.Initialize (name);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate ();
	}

	public override void Enter()
	{
		base.Enter ();
		Entered ();
	}

	public override void Exit(bool terminate)
	{
		base.Exit (terminate);
		Exited ();
	}

	public void PlaceMarkers(int chapter)
	{
		// Markers sit at i/14 for i from 0 to 13, so the last one is at 13/14 and none marks the
		// very end.
		int total = 14; //potentially show every day, that would be easiest!
		for (int i = 0; i < total; ++i) 
		{
			MAP_RoadJumpController rj = (MAP_RoadJumpController)DialogManager.Instance.AddModuleOld("MAP_RoadJumpModule", this, gameObject);
			rj.SetData(chapter, i/(float)total);
			rj.SetPosition(RoadPosition(i/(float)total));
		}
	}

	/// <summary>
	/// Percent is scaled to 649. For example, 0.5 gives 324.5, which fills the long straights and
	/// sets the right curve to (324.5 - 169) / 220 × 0.5 ≈ 0.35. Above 649 nothing gets filled,
	/// since the last branch tests &lt;=.
	/// </summary>
	public void FillRoad(float percent)
	{		
		//We need these actual road points to correctly match our track positions to the road. 
		//This was done using GIMP as i needed the exact pixel values of the road meeting my track point

		float totalRP = percent * mRoadLength;

		//Reset existing graphic.
		for (int i = 0; i < LongStraight.Count; ++i) {
			LongStraight [i].fillAmount = 0;
		}

		for (int i = 0; i < ShortStraight.Count; ++i) {
			ShortStraight [i].fillAmount = 0;
		}

		RightCurve.fillAmount = 0;
		LeftCurve.fillAmount = 0;

		//start
		{
			if (totalRP < road1)
			{
				float amt = totalRP / road1;
				for (int i = 0; i < LongStraight.Count; ++i) {
					LongStraight [i].fillAmount = amt;
				}
			}
			else if (totalRP < road1 + road2)
			{
				//entirely full!
				for (int i = 0; i < LongStraight.Count; ++i) {
					LongStraight [i].fillAmount = 1;
				}

				float amt = (totalRP - road1) / road2;
				RightCurve.fillAmount = amt * 0.5f; //half state in the image!
			}
			else if (totalRP < road1 + road2 + road3)
			{
				for (int i = 0; i < LongStraight.Count; ++i) {
					LongStraight [i].fillAmount = 1;
				}

				RightCurve.fillAmount = 0.5f;

				float amt = (totalRP - road1 - road2) / road3;
				for (int i = 0; i < ShortStraight.Count; ++i) {
					ShortStraight [i].fillAmount = amt;
				}
			}
			else if (totalRP <= road1 + road2 + road3 + road4)
			{
				//must be full
				for (int i = 0; i < LongStraight.Count; ++i) {
					LongStraight [i].fillAmount = 1;
				}

				//must be full
				RightCurve.fillAmount = 0.5f;

				//must be full
				for (int i = 0; i < ShortStraight.Count; ++i) {
					ShortStraight [i].fillAmount = 1;
				}

				float amt = (totalRP - road1 - road2 - road3) / road4;
				LeftCurve.fillAmount = amt * 0.5f;
			}
		}
	}

	/// <summary>
	/// Walks the segments in order, each continuing from the end point of the one before and
	/// clamped to its own length. The first straight runs at 24° from the origin, and the short
	/// straight runs the opposite way.
	/// </summary>
	public Vector2 RoadPosition(float percent)
	{
		//calculate the exact relative spot
		float pathLength = 649.0f;//hard coded also in chapter map
		float distance = percent * pathLength;

		float rawCircleLength = distance < road1 ? distance : road1;

		float x = Mathf.Cos(angle) * rawCircleLength;
		float y = Mathf.Sin(angle) * rawCircleLength;

		//road 1, move along road 2 curve a little
		if (distance > road1) {
			float circleLength = distance < road1 + road2 ? distance - road1 : road2;
			float v = circleLength / circleR; //total rotation in rad

			Vector2 c = RightCurve.GetComponent<RectTransform> ().anchoredPosition;

			//cos(v)(x−cx)−sin(v)(y−cy)+cx,
			float x0 = Mathf.Cos (v) * (x - c.x) - Mathf.Sin (v) * (y - c.y) + c.x;
			// Rotates the point about the right curve's anchored position by v radians,
			// counter-clockwise.
			float y0 = Mathf.Cos (v) * (y - c.y) + Mathf.Sin (v) * (x - c.x) + c.y;

			x = x0;
			y = y0;
		}

		//start road 3
		if (distance > road1 + road2) {
			float straightLength = distance < road1 + road2 + road3 ? distance - (road1 + road2) : road3;

			x += Mathf.Cos (angle + Mathf.PI) * straightLength;
			y += Mathf.Sin (angle + Mathf.PI) * straightLength;
		}

		//FIRST CIRCLE
		if (distance > road1 + road2 + road3) 
		{
			float fc = distance < road1 + road2 + road3 + road4 ? distance - (road1 + road2 + road3) : road4;
			// Negative angle, so the left curve turns clockwise about its own anchored position.
			float rotationAmt = - fc / circleR;

			//note, uses the rotated road - road2 and road3
			Vector2 rect = LeftCurve.GetComponent<RectTransform> ().anchoredPosition;

			float x0 = Mathf.Cos (rotationAmt) * (x-rect.x) - Mathf.Sin (rotationAmt) * (y-rect.y) + rect.x;
			float y0 = Mathf.Sin (rotationAmt) * (x-rect.x) + Mathf.Cos (rotationAmt) * (y-rect.y) + rect.y;

			x = x0;
			y = y0;
		}

		return new Vector2 (x, y);
	}
}
