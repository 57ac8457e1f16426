/*
 * Base for title controllers: four virtual lifecycle hooks that do nothing, plus enter and exit
 * completion callbacks for callers to set.
 */
using UnityEngine;


public class BaseTitleController : MonoBehaviour
{
    public System.Action ExitCompleteAction;
    public System.Action EnterCompleteAction;

    public virtual bool Initialize() { return true; }
    public virtual void Terminate() { }
    public virtual void Enter() { }
    public virtual void Exit() { }
}
