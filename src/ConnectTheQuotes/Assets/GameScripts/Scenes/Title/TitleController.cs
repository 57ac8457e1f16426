/*
 * Minimal title scene controller: Enter and Exit only invoke their completion callbacks when set,
 * and Exit then destroys the game object, so Exit must come last.
 */
using UnityEngine;

public class TitleController : BaseTitleController
{
    public override bool Initialize()
    {
        return true;
    }

    public override void Terminate()
    {
    }

    public override void Enter()
    {
        if (EnterCompleteAction != null)
        {
            EnterCompleteAction();
        }
    }

    public override void Exit()
    {
        if (ExitCompleteAction != null)
        {
            ExitCompleteAction();
        }

        Object.Destroy(gameObject);
    }

    void Update()
    {

    }
}
