/*
 * One row of the log list: it sits 40 units per index, shows its index, takes the text and
 * severity colour that the parent dialog pushes each frame, and on Select asks the parent to open
 * the detail for its index.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogDisplayController : DialogController
{
    public Text LogString;
    public Text Count;
    public RectTransform Rect;

	private int mIndex = 0;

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

	public void SetPosition(int count)
	{
		mIndex = count;
		Rect.anchoredPosition = new Vector2(0,count * 40);
		Count.text = count.ToString();
	}

	public void Select()
	{
		LogDialogController p = (LogDialogController)ModuleParent;
		p.OpenDetail(mIndex);
	}

    public string Text { set { LogString.text = value; } }
	/// <summary>
	/// Level 3 and above shows red, 2 shows yellow, and below 2 shows white.
	/// </summary>
	public int Level { set { LogString.color = value >= 2 ? (value >= 3 ? Color.red : Color.yellow) : Color.white; } }
}
