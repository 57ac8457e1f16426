/*
 * Restarts the asset bundle manager when it is not yet initialized, first fetching fresh asset
 * data. If it is already initialized, the action ends at once.
 */
using System;
using UnityEngine;

public class ReInitializeAssetBundleManagerAction : BaseAction
{
    public ReInitializeAssetBundleManagerAction()
    {

    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();

        if(!AssetBundleManager.Instance.Initialized)
        {
            DataManager.Instance.GetHottestDataAsync<AssetsData>(DataType.Assets, new DownloadRequestCallback( OnAssetDataAvailable ) );
        }
        else
        {
            End();
        }

        return true;
    }

    /// <summary>
    /// End runs after the try block, so a failed download or a throwing ReStartUp still lets the
    /// action finish.
    /// </summary>
    private void OnAssetDataAvailable(bool success, DataType Type)
    {
        try
        {
            if(success)
            {
                AssetBundleManager.Instance.ReStartUp();
            }
        }
        catch(Exception e)
        {
            Debug.LogError( "Failed to re-initialize AssetBundle Manager\n" + e.ToString() );
        }

        End();
    }

}
