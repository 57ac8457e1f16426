/*
 * LetterHudController subclass whose Enter and Exit report Entered and Exited at once; its other
 * overrides just forward to the base class.
 */
using UnityEngine;

public class GuessHudController : LetterHudController
{
    public override bool Initialize(string name)
    {
        base.Initialize(name);
        
        return true;
    }

    private void Update()
    {
    }

    public override void Terminate () {
		base.Terminate ();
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

    public override void Entered()
    {
        base.Entered();
    }

    public override void Exited()
    {
        base.Exited();
    }
}
