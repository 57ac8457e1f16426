/*
 * Runs the prepped pregame power-ups one after another and ends once the list is exhausted. Each
 * power-up's completion is chained back into StartNextPGPowerUp.
 */
using System;


public class PregameAction : BaseAction
{
    BasePregamePowerup[] mPowers;
    BasePregamePowerup mCurrentPower;
    int mCurrentIndex;

	public PregameAction()
	{

	}

	public override bool CanStart() 
	{
		return true;
	}

	public override bool Start()
	{
		base.Start ();
        Logger.Log("Starting Pregame action", 1, LogTag.Default);
        mCurrentIndex = 0;

        mPowers = Game.Instance.PowerUps.GetPreppedPowerUpActions();

        StartNextPGPowerUp();
		return true;
	}

    /// <summary>
    /// An entry with a zero inventory count is skipped without being activated. The index advances
    /// after Activate returns, so the completion callback picks up the following entry.
    /// </summary>
    void StartNextPGPowerUp()
    {
        if (mCurrentIndex < mPowers.Length)
        {
            if (Inventory.Instance.CountOf(GameUtils.GetRCRIDForPowerUpType(mPowers[mCurrentIndex].Type)) > 0)
            {
                mCurrentPower = mPowers[mCurrentIndex];
                mCurrentPower.OnComplete(StartNextPGPowerUp);
                mCurrentPower.Activate();
            }
            else
            {
                mCurrentIndex++;
                StartNextPGPowerUp();
                return;
            }
            mCurrentIndex++;
        }
        else
        {
            End();
        }
        
    }
	
}
