/*
 * Turns a press-and-drag on a button into an integer and writes it into an int property of a
 * DialogController by reflection. Start adds the number scroll module, caches its parts by child
 * index, and hooks pointer down to Select and pointer up to Deselect. It then computes the drag
 * step sizes and loads the starting value. While selected, Update maps the horizontal drag to
 * ticks and shows the new value in the viewer; on release, SaveAmount commits it to the labels and
 * to the property named by InputProperty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using UnityEngine.EventSystems;


public class NumberScrollUI : MonoBehaviour {
	//The boundaries of the scroll UI, Type it, and it will set you there.
	public int MinAmount;
	public int MaxAmount;

	/// <summary>
	/// Sets the four step sizes: with 1, the steps are 1, 10, 100 and 1000 per tick.
	/// </summary>
	public int MinDecimalPlace;
	/// <summary>
	/// Used only when SetDefault cannot read the property from the receiver.
	/// </summary>
	public int DefaultValue;

	public GameObject InputReciever;
	public string InputProperty;

	//Hidden controller variables, we don't need to see these.
	GameObject NumberScrollMaster,Viewer,ViewerText,ButtonObject,AmountObject; 
	int Amount;
	bool Selected;

	int StartAmount, NewAmount;
	float ScreenDist, TickDist;
	int Level1, Level2, Level3, Level4;
	// Use this for initialization
	void Start () {
		DialogController dc = Utils.FindMyDialogController(gameObject);
		if(dc == null)
		{
			Logger.Log("This number scroll UI does not have a parent with Dialog Controller.", 2, LogTag.Default);
			return;
		}

		NumberScrollController numberScroll = (NumberScrollController)DialogManager.Instance.AddModuleOld("NumberScrollModule", dc, gameObject);
		if(numberScroll == null)
			return;

		NumberScrollMaster = numberScroll.gameObject;
		// Children are found by index, so the module's hierarchy order must match these lookups.
		Viewer 			= NumberScrollMaster.transform.GetChild(0).gameObject;
		ViewerText 		= Viewer.transform.GetChild(1).gameObject;
		ButtonObject 	= NumberScrollMaster.transform.GetChild(1).gameObject;
		
		AmountObject 	= ButtonObject.transform.GetChild(0).gameObject;

		if(AutoPlayerManager.Initialized && AutoPlayerManager.Instance.EditorAddMode)
		{
			RectTransform rt = Viewer.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector3(0,-50, 0f);
		}
		/* Trigger Hookup */
		EventTrigger 			trig = ButtonObject.GetComponent<EventTrigger>();
		EventTrigger.Entry 		entry= new EventTrigger.Entry();
		
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener((eventData) => {Select();});
		trig.triggers.Add(entry);

		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerUp;
		entry.callback.AddListener((eventData) => {Deselect();});
		trig.triggers.Add(entry);
		/* End Hookup */

		Viewer.SetActive(false);
		// Order matters: step sizes first, then the starting value, then SaveAmount pushes it to
		// the labels and the receiver.
		CalculateTickDist();
		SetDefault();
		SaveAmount();
	}
	
	// Update is called once per frame
	void Update () {
		if(Selected)
			AdjustAmount();
	}

    public void UpdateAmountToValue(int count)
    {
        // Skips the MinAmount and MaxAmount clamp that applies while dragging.
        NewAmount = count;
        SaveAmount();
    }

	public void SetDefault()
	{
		NewAmount = DefaultValue;

		if(InputReciever == null)
		{
			Logger.Log("Scroll UI Error - No Input reciever", 1, LogTag.Default);
			return;
		}

		DialogController Controller = InputReciever.GetComponent<DialogController>();

		if(Controller == null || InputProperty == string.Empty)
		{
			Logger.Log("Scroll UI Error - No Input property", 1, LogTag.Default);
			return;
		}

		Logger.Log("Setting Default Amount for " + InputProperty, 0, LogTag.Default);
		PropertyInfo prop = Controller.GetType().GetProperty(InputProperty);
		
		if(prop == null)
		{
			Logger.Log("Property is null", 0, LogTag.Default);
			return;
		}

		// The property must be an int; unboxing any other type throws InvalidCastException.
		NewAmount = (int) prop.GetValue(Controller, null);
		Logger.Log("New Value for " + InputProperty + " = " + NewAmount, 2, LogTag.Default);
	}

	public void Select()
	{
		Viewer.SetActive(true);
		// Drag offsets are added to the value held at the moment of pressing, not to the live
		// value.
		StartAmount = Amount;
		Selected = true;
	}

	public void Deselect()
	{
		Viewer.SetActive(false);
		SaveAmount();
		Selected = false;
	}

	public void SetPropertyAmount(UnityEngine.Object obj)
	{
		Logger.Log("Setting Property Amount for " + InputProperty, 0, LogTag.Default);

		PropertyInfo prop = obj.GetType().GetProperty(InputProperty);
		
		if(prop == null)
		{
			Logger.Log("Input Property " + InputProperty + " Not Found!", 2, LogTag.Default);
			return;
		}
		
		NewAmount = (int) prop.GetValue(obj, null);
		Logger.Log("New Value for " + InputProperty + " = " + NewAmount, 2, LogTag.Default);
		SaveAmount();
	}

	void AdjustAmount()
	{
		float x = InputManager.Instance.Drag.x;
		// Both the drag and the tick distance are truncated to int before dividing: with TickDist
		// 13.5 and a drag of 100, the tick count is 100 / 13 = 7.
		int Dist = (int)x / (int)TickDist;

		int TickCount = Mathf.Abs(Dist);
		bool Neg = Dist < 0;

		// Every 10 ticks moves to the next step size, ten times larger.
		if(TickCount < 10)
		{
			CalcNewAmount(TickCount, Neg, Level1, 0);
		}
		else if(TickCount < 20)
		{
			CalcNewAmount(TickCount, Neg, Level2, 1);
		}
		else if(TickCount < 30)
		{
			CalcNewAmount(TickCount, Neg, Level3, 2);
		}
		else
		{
			CalcNewAmount(TickCount, Neg, Level4, 3);
		}

		ViewerText.GetComponent<Text>().text = NewAmount + "";
	}

	void CalcNewAmount(int ticks, bool neg, int power, int level)
	{
		if(power == 1)
		{
			NewAmount = StartAmount + (ticks * (neg ? -1 : 1));
		}
		else
		{
			// Past the first band, the change is one step plus one step per tick beyond the band
			// start: with steps 1, 10, 100 and 25 ticks, it is 100 + (25 - 20) * 100 = 600.
			NewAmount = StartAmount + ((power + ((ticks - (10 * level)) * power)) * (neg ? -1 : 1));
		}

		if(NewAmount < MinAmount) NewAmount = MinAmount;
		else if(NewAmount > MaxAmount) NewAmount = MaxAmount;
	}

	void CalculateTickDist()
	{
		Level1 = (int)Mathf.Pow(10, MinDecimalPlace-1);
		Level2 = (int)Mathf.Pow(10, MinDecimalPlace);
		Level3 = (int)Mathf.Pow(10, MinDecimalPlace+1);
		Level4 = (int)Mathf.Pow(10, MinDecimalPlace+2);

		// Levels counts the digits of MaxAmount, capped at 4, and each level above MinDecimalPlace
		// adds 20 ticks across half the screen width. For MaxAmount 500 and MinDecimalPlace 1 that
		// gives 40 ticks, so a 1080-wide screen gives 540 / 40 = 13.5 pixels per tick.
		int Levels = MaxAmount < 10 ? 1 : MaxAmount < 100 ? 2 : MaxAmount < 1000 ? 3 : 4;
		int TotalTicks = (Levels - MinDecimalPlace) * 20;
		TotalTicks = TotalTicks == 0 ? 10 : TotalTicks;
		ScreenDist = Screen.width / 2;
		TickDist = ScreenDist / TotalTicks;
	}

	void SaveAmount()
	{
		Amount = NewAmount;
		// Before Start has found the module, only the stored amount changes.
		if(AmountObject == null)
			return;

		AmountObject.GetComponent<Text>().text = Amount + "";
		// This object itself must carry a Text component, which mirrors the value.
		gameObject.GetComponent<Text>().text = Amount + "";

		if(InputReciever == null)
		{
			Logger.Log("Scroll UI Error - No Input reciever", 1, LogTag.Default);
			return;
		}
			
		DialogController Controller = InputReciever.GetComponent<DialogController>();
		
		if(Controller == null || InputProperty == string.Empty)
		{
			Logger.Log("Scroll UI Error - No Input property", 1, LogTag.Default);
			return;
		}

		PropertyInfo prop = Controller.GetType().GetProperty(InputProperty);

		if(prop == null)
		{
			Logger.Log("Scroll UI Error - Input Property not found", 1, LogTag.Default);
			return;
		}

		prop.SetValue(Controller, Amount, null);
	}
}
