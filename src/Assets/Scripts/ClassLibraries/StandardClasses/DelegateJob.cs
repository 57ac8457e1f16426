/*
 * Adapts a parameterless delegate into a Job; each DoWork call invokes it and reports the job
 * finished.
 */
using UnityEngine;

public class DelegateJob : Job
{
    public delegate void DoWorkDelegate();

    private DoWorkDelegate mDelegate;

    public DelegateJob(DoWorkDelegate workDelegate)
    {
        mDelegate = workDelegate;
    }

    public override bool DoWork()
    {
        mDelegate();
        return true;
    }
}
