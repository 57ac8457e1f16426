/*
 * Builds a notification popup from a string dictionary. Setup clears the content layout, adds a
 * header and a message from the title and body keys, and, when both booster and quantity are
 * present, can turn OK into an Apply button that grants that booster amount. Initialize wires both
 * buttons to close the dialog, and the booster setup replaces the OK listener.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GenericPushNotificationDialog : DialogController
{
	[Header("Layout")]
	[SerializeField] private GameObject _inputBlocker;
	[SerializeField] private CanvasGroup _canvasGroup;
	[SerializeField] private VerticalLayoutGroup _contentLayout;
	[SerializeField] private Font _headerFont;
	[SerializeField] private Font _messageFont;
	[SerializeField] private int _headerSize;
	[SerializeField] private int _messageSize;

	[Header("Buttons")]
	[SerializeField] private Button _btnOK;
	[SerializeField] private Button _btnCancel;
	[SerializeField] private Text _btnOKText;
	[SerializeField] private Text _btnCancelText;

	[Header("Prefabs")]
	[SerializeField] private DynamicText _dynamicTextPrefab;

	private RCRID _booster;
	private int _amount;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		_btnOK.onClick.AddListener(OnClickClose);
		_btnCancel.onClick.AddListener(OnClickClose);

		return true;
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

	public void Setup(Dictionary<string, string> args)
	{
		// Destroy is deferred to the end of the frame, so the children stay counted during this
		// loop and the index walk reaches every one of them.
		for (int i = 0; i < _contentLayout.transform.childCount; i++) 
		{
			Destroy (_contentLayout.transform.GetChild (i).gameObject);
		}
		
		if(args.ContainsKey("title"))
			BuildHeader (args ["title"]);
		
		if(args.ContainsKey("body"))
			BuildMessage (args ["body"]);

		if (args.ContainsKey ("booster") && args.ContainsKey ("quantity"))
			SetButtonFunctionForBooster (args ["booster"], args ["quantity"]);
	}

	private void BuildHeader(string value)
	{
		DynamicText dynamicText = Instantiate<DynamicText>(_dynamicTextPrefab);
		dynamicText.MainText.font = _headerFont;
		dynamicText.MainText.fontSize = _headerSize;
		dynamicText.MainText.color = Color.white;

		// This one title is shown as "Notification"; any other title is shown as given.
		if (value == "Bold Moves") {
			dynamicText.MainText.text = "Notification";
		} else {
			dynamicText.MainText.text = value;
		}

		// Parented with worldPositionStays false so the vertical layout arranges the texts in
		// creation order, header before message.
		dynamicText.RTransform.SetParent(_contentLayout.transform, false);		
	}

	private void BuildMessage(string value)
	{
		DynamicText dynamicText = Instantiate<DynamicText>(_dynamicTextPrefab);
		dynamicText.MainText.font = _messageFont;
		dynamicText.MainText.fontSize = _messageSize;
		dynamicText.MainText.color = Color.white;
		dynamicText.MainText.text = value;
		dynamicText.RTransform.SetParent(_contentLayout.transform, false);
	}

	private void SetButtonFunctionForBooster(string booster, string amount)
	{
		_btnCancel.gameObject.SetActive(true);
		_btnCancelText.text = "Close";

		//Get all of the information we need if the passed amounts are correct
		_booster = RCRID.None;
		_amount = 0;

		if (!int.TryParse (amount, out _amount)) {
			Debug.LogWarning ("[GenericNotificationDialog]: Unable to parse amount: " + amount);
			return;
		}

		bool isValidReward = false;
		// Compares the booster string to the enum name of each RCRID value from 0 through 40. If
		// no name matches, _booster stays None.
		for (int i = 0; i <= 40; i++) 
		{
			if (booster == ((RCRID)i).ToString ()) 
			{
				isValidReward = true;
				_booster = (RCRID)i;
			}
		}

		//setup the button based on the current state and if the notification was triggers correctly
		_btnOK.onClick.RemoveAllListeners();
		
		if (isValidReward) 
		{
			_btnOK.onClick.AddListener(OnClickAddBoosters);
			_btnOKText.text = "Apply";
		}
	}

	private void OnClickClose()
	{
		DialogManager.Instance.Remove("GenericPushNotificationDialog");
	}

	private void OnClickAddBoosters()
	{
		// Grants the amount and booster set by the most recent SetButtonFunctionForBooster call,
		// then closes the dialog.
		Inventory.Add(_booster, _amount);

		DialogManager.Instance.Remove ("GenericPushNotificationDialog");
	}
}
