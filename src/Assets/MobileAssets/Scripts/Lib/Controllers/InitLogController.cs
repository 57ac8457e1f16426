/*
 * Diagnostic dialog that, on Enter, writes each entry of GameControl's init log on its own line
 * into TopLeftLabel and reports itself entered at once.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class InitLogController : DialogController
{
	public Text TopLeftLabel;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		return true;
    }

	public override void Terminate() {
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
	    SetLeftTop();
        Entered();
	}

	public override void Exit(bool terminate)
	{
	    // There is no exit animation; the dialog reports Exited straight away.
	    Exited();
	}

    private void SetLeftTop()
    {
        StringBuilder text = new StringBuilder();

        for (int i = 0; i < GameControl.Instance.Init.InitLog.Count; i++)
        {
            text.AppendLine(GameControl.Instance.Init.InitLog[i]);
        }

        TopLeftLabel.text = text.ToString();
    }
}
