/*
 * Runs one of three one-shot actions picked by mType: wait mValue seconds before ending, resend
 * mBoost as a new Boost signal, or score a star fall bonus at the boost's source cell.
 */
using System;
using UnityEngine;

public class SpecialAction : BaseAction
{
	public enum Type
	{
		Wait,
		Boost,
		StarFall
	}

	public Type mType;
	public float mValue;
	public int mCount;
	public Boost mBoost;

	public SpecialAction(Type type, float f)
	{
		mType = type;
		mValue = f;
	}

	/// <summary>
	/// Used for Boost and StarFall, which read mBoost; the float constructor serves Wait.
	/// </summary>
	public SpecialAction(Type type, Boost b)
	{
		mType = type;
		mBoost = b;
	}

	public override bool Start()
	{
		base.Start();

		if (mType == SpecialAction.Type.Wait)
		{
			WaitForSeconds();
		}
		else if (mType == SpecialAction.Type.Boost)
		{
			SendBoostSignal();
		}
		else if (mType == SpecialAction.Type.StarFall)
		{
			SendStarFallBoostSignal();
		}
		return true;
	}

	public override void End()
	{
		base.End();
	}

	public override void ActiveUpdate()
	{

	}

	public override bool CanStart()
	{
		return true;
	}

	void WaitForSeconds()
	{
		Wait.For(mValue, End);
	}

	void SendBoostSignal()
	{
		Signal.Send<Boost>(SigType.Boost, new Boost(mBoost.Indices, mBoost.SourceIndex, mBoost.Type, mBoost.StarDustCount));
		End();
	}

	void SendStarFallBoostSignal()
	{
		// The star count is the number of boost indices, so a boost covering 5 cells passes 5 as
		// the star count.
		int numStars = mBoost.Indices.Count;

		Vector3 vec = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(mBoost.SourceIndex);
		Game.Instance.CurrentLevel.LevelScore.ScoreStarFallBonus(numStars, vec);

		End();
	}



}
