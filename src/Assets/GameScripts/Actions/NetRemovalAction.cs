/*
 * Breaks a net obstacle and ends only after its vines finish disappearing; a missing net, or one
 * already at zero health, ends the action immediately.
 */
using UnityEngine;
using System;

public class NetRemovalAction : BaseAction
{
    public NetObstacle Net;

    #region Common
    public NetRemovalAction(NetObstacle net)
    {
        Net = net;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        if (Net == null || Net.Health == 0)
        {
            End();
            return true;
        }
        Net.BreakVines(new Action(End));
        return true;
    }
    #endregion
}
