/*
 * Dialog controller for the number scroll module; it forwards lifecycle calls to the base class
 * and adds the Entered and Exited calls.
 */
using UnityEngine;

public class NumberScrollController : DialogController 
{
    public override bool Initialize(string name)
    {
        base.Initialize(name);
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }
}
