/*
 * Wait dialog with a Darken object and no behavior beyond the base dialog lifecycle; Enter and
 * Exit report completion immediately, with no animation.
 */
using UnityEngine;

public class PurchaseWaitController : DialogController 
{
	public GameObject Darken;

	//
	//	Initializers and Handlers
	//
	public override bool Initialize( string name )
	{
		base.Initialize(name);

		return true;
	}

	public override void Terminate( )
	{
		base.Terminate();
	}

	public override void Enter( )
	{		
		base.Enter();
		Entered();
	}

	public override void Exit( bool terminate = false )
	{
		base.Exit(terminate);
		Exited();
	}

}
