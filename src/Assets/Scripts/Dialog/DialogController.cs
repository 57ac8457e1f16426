/*
 * Gives every dialog its state flags, its callback queues and its animation helpers.
 * DialogManager.ShowDialog queues callbacks in mShownActions and calls Enter, and a subclass's
 * enter animation ends by calling Entered, which runs them. Exit sets the terminate flag. Exited
 * then runs ExitCompleteActions and either hides the object or hands it to DialogManager.Discard,
 * which calls Terminate and runs mRemovedActions. The Slide and Fade helpers wrap RedTween. A
 * slide whose callback is this dialog's Entered is remembered, so that Exit can stop it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Base of every dialog, HUD and old-style module. Life cycle, driven by DialogManager:
/// [setup] -> Initialize(name) -> Enter() -> (enter animations) -> Entered()
/// Exit(terminate) -> (exit animations) -> Exited() -> hidden, or Terminate() and destroyed when terminate.
/// </summary>
public abstract class DialogController : MonoBehaviour
{
	public DialogType Type = DialogType.UI;
	public float WindowAnimTime = 0.5f;

	private string mName;
	/// <summary>
	/// -1 means no order has been set, so SortingOrder falls back to a default for the Type.
	/// </summary>
	private int mSortingOrder = -1;
	private bool mTerminate;
	private List<Action> mExitCompleteActions = new List<Action>();
	private List<DialogController> mModules = new List<DialogController>();
	private List<DialogModule> mDialogModules = new List<DialogModule>();
	/// <summary>
	/// Set only by Slide, and only when the slide's callback is this dialog's Entered.
	/// </summary>
	private RedTween.Set mEnterSlide;

	/// <summary>
	/// Filled by DialogManager (ShowDialog for shown, Remove for removed); run and cleared by
	/// Entered and DialogManager.Discard.
	/// </summary>
	internal List<Action> mShownActions = new List<Action>();
	internal List<Action> mRemovedActions = new List<Action>();

	#region Properties

	public string Name
	{
		get { return mName; }
	}

	public bool IsEntering { get; set; }
	public bool IsEntered { get; set; }
	public bool IsExiting { get; set; }
	public bool IsExited { get; set; }

	public DialogController ModuleParent { get; set; }

	public List<Action> ExitCompleteActions
	{
		get { return mExitCompleteActions; }
	}

	public int SortingOrder
	{
		get
		{
			if (mSortingOrder >= 0)
			{
				return mSortingOrder;
			}
			// Example: an Alert with no order set sorts at 100, so it draws above every UI dialog
			// left at 0.
			return Type == DialogType.Alert ? 100 : (Type == DialogType.Tutorial ? 200 : 0);
		}
		set
		{
			mSortingOrder = value;
			// Any change reorders every managed dialog's sibling index at once.
			DialogManager.Instance.SortDialogs();
		}
	}

	internal bool Terminating
	{
		get { return mTerminate; }
	}

	#endregion

	#region Life Cycle

	public virtual bool Initialize(string name)
	{
		mName = name;
		gameObject.name = name;
		mTerminate = false;
		IsEntering = false;
		IsEntered = false;
		IsExiting = false;
		IsExited = false;
		return true;
	}

	public virtual void Enter()
	{
		IsEntering = true;
		IsExited = false;
	}

	public virtual void Entered()
	{
		// An enter that an Exit overtook does not complete.
		if (!IsEntering || IsExiting)
		{
			IsEntering = false;
			return;
		}
		IsEntering = false;
		IsEntered = true;

		// The list is copied and cleared before running, so a callback that queues a new shown
		// action leaves it for the next Entered.
		List<Action> actions = new List<Action>(mShownActions);
		mShownActions.Clear();
		for (int i = 0; i < actions.Count; ++i)
		{
			if (actions[i] != null)
			{
				actions[i]();
			}
		}
	}

	public virtual void Exit(bool terminate = false)
	{
		// An exit stops the enter slide where it is (the exit slides on from there): its Entered does not come after the exit.
		if (mEnterSlide != null)
		{
			mEnterSlide.Kill();
			mEnterSlide = null;
		}
		// Once terminating, the flag stays set: a later Hide-style Exit(false) cannot turn a
		// removal back into a hide.
		mTerminate = mTerminate || terminate;
		IsExiting = true;
		IsEntered = false;
	}

	public virtual void Exited()
	{
		// Done once; and an exit that a new Enter overtook (IsExiting reset while entering) does not complete.
		if (IsExited || (IsEntering && !IsExiting))
		{
			return;
		}
		IsExiting = false;
		IsEntering = false;
		IsEntered = false;
		IsExited = true;

		List<Action> actions = new List<Action>(mExitCompleteActions);
		mExitCompleteActions.Clear();
		for (int i = 0; i < actions.Count; ++i)
		{
			if (actions[i] != null)
			{
				actions[i]();
			}
		}

		// A terminating dialog leaves its old-style parent's module list and is destroyed.
		// Otherwise it is only deactivated and stays in DialogManager's list, so Show can reuse
		// it.
		if (mTerminate)
		{
			if (ModuleParent != null)
			{
				ModuleParent.mModules.Remove(this);
			}
			DialogManager.Instance.Discard(this);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public virtual void Terminate()
	{
		// Both lists are copied and cleared before the calls, so re-entrant changes to them do not
		// disturb the loops. Child controllers only get Terminate here; DialogModule.Terminate
		// destroys its own object.
		List<DialogController> modules = new List<DialogController>(mModules);
		mModules.Clear();
		for (int i = 0; i < modules.Count; ++i)
		{
			if (modules[i] != null)
			{
				modules[i].Terminate();
			}
		}

		List<DialogModule> dialogModules = new List<DialogModule>(mDialogModules);
		mDialogModules.Clear();
		for (int i = 0; i < dialogModules.Count; ++i)
		{
			if (dialogModules[i] != null)
			{
				dialogModules[i].Terminate();
			}
		}
	}

	#endregion

	#region Modules

	internal void AttachModule(DialogController module)
	{
		module.ModuleParent = this;
		mModules.Add(module);
	}

	public DialogModule AddModule(string prefab, GameObject parent)
	{
		return AddModule(prefab, parent, Vector2.zero);
	}

	public DialogModule AddModule(string prefab, GameObject parent, Vector2 pos)
	{
		// CreateFromPrefab looks the prefab up in the dialog folders, not among module-specific
		// paths.
		GameObject obj = DialogManager.Instance.CreateFromPrefab(prefab, parent.transform);
		if (obj == null)
		{
			return null;
		}

		DialogModule module = obj.GetComponent<DialogModule>();
		if (module == null)
		{
			Logger.Log("Error! Prefab " + prefab + " has no DialogModule", 3, LogTag.Dialogs);
			Destroy(obj);
			return null;
		}

		mDialogModules.Add(module);
		module.Initialize(prefab, this, pos);
		return module;
	}

	public T AddModule<T>(string prefab, GameObject parent) where T : DialogModule
	{
		// If the module is not a T, it is still created and kept in mDialogModules; only the
		// returned value is null.
		return AddModule(prefab, parent, Vector2.zero) as T;
	}

	public T AddModule<T>(string prefab, GameObject parent, Vector2 pos) where T : DialogModule
	{
		return AddModule(prefab, parent, pos) as T;
	}

	#endregion

	#region Placement and Animation

	public void SetPosition(Vector2 pos)
	{
		RectTransform rt = GetComponent<RectTransform>();
		if (rt != null)
		{
			rt.anchoredPosition = pos;
		}
		else
		{
			// Without a RectTransform, the object's current z is kept.
			transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
		}
	}

	public void MoveBy(GameObject panel, Vector3 amount)
	{
		if (panel == null)
		{
			return;
		}

		RectTransform rt = panel.GetComponent<RectTransform>();
		if (rt != null)
		{
			// The z of amount is ignored for UI objects.
			rt.anchoredPosition = rt.anchoredPosition + new Vector2(amount.x, amount.y);
		}
		else
		{
			panel.transform.localPosition = panel.transform.localPosition + amount;
		}
	}

	public RedTween.Set SlideUp(GameObject target, float distance, float time, Action onComplete = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuart)
	{
		// Example: SlideUp(panel, 100, 0.5f) moves the anchored position by (0, 100) over half a
		// second.
		return Slide("SlideUp", target, new Vector3(0f, distance, 0f), time, onComplete, delay, easeType);
	}

	public RedTween.Set SlideDown(GameObject target, float distance, float time, Action onComplete = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuad)
	{
		return Slide("SlideDown", target, new Vector3(0f, -distance, 0f), time, onComplete, delay, easeType);
	}

	public RedTween.Set SlideLeft(GameObject target, float distance, float time, Action onComplete = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuart)
	{
		return Slide("SlideLeft", target, new Vector3(-distance, 0f, 0f), time, onComplete, delay, easeType);
	}

	public RedTween.Set SlideRight(GameObject target, float distance, float time, Action onComplete = null, float delay = 0f, EaseType easeType = EaseType.EaseOutQuart)
	{
		return Slide("SlideRight", target, new Vector3(distance, 0f, 0f), time, onComplete, delay, easeType);
	}

	private RedTween.Set Slide(string name, GameObject target, Vector3 amount, float time, Action onComplete, float delay, EaseType ease)
	{
		RectTransform rt = target != null ? target.GetComponent<RectTransform>() : null;
		if (rt == null)
		{
			// Without a RectTransform, the callback runs at once and synchronously. An Entered
			// passed as the callback still completes.
			if (onComplete != null)
			{
				onComplete();
			}
			return null;
		}

		RedTween.Set set = RedTween.CreateSet(name, onComplete);
		if (delay > 0f)
		{
			// The wait and the move share track 0, so the move starts only after the delay.
			set.Track(0, true).AddWait(delay);
		}
		set.Track(0, true).AddUIMoveBy(rt, amount, time, ease);
		set.Play();
		// Delegate equality compares the target and the method. A lambda that calls Entered is
		// therefore not recorded, and Exit cannot stop it.
		if (onComplete == Entered)
		{
			mEnterSlide = set;
		}
		return set;
	}

	public void Fade(GameObject gameObject, float startAlpha, float endAlpha, float animDuration, Action onComplete = null, float delay = 0f, EaseType mode = EaseType.EaseOutQuad)
	{
		// An object with its own Graphic fades only that Graphic. Otherwise all Graphics below it
		// fade, inactive ones included.
		Graphic graphic = gameObject != null ? gameObject.GetComponent<Graphic>() : null;
		if (graphic == null)
		{
			FadeContents(gameObject, startAlpha, endAlpha, animDuration, onComplete, delay, mode);
			return;
		}
		FadeGraphics(new Graphic[] { graphic }, startAlpha, endAlpha, animDuration, onComplete, delay, mode);
	}

	public void FadeContents(GameObject gameObject, float from, float to, float time, Action onComplete = null, float delay = 0f, EaseType ease = EaseType.EaseOutQuart)
	{
		if (gameObject == null)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		FadeGraphics(gameObject.GetComponentsInChildren<Graphic>(true), from, to, time, onComplete, delay, ease);
	}

	private void FadeGraphics(Graphic[] graphics, float from, float to, float time, Action onComplete, float delay, EaseType ease)
	{
		// The start alpha is applied at once, so a delayed fade-in stays invisible during the
		// delay.
		SetAlpha(graphics, from);
		// With no duration and no delay, the end alpha is set and onComplete runs synchronously. A
		// zero duration with a delay still goes through the tween.
		if (time <= 0f && delay <= 0f)
		{
			SetAlpha(graphics, to);
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		// Linear in the step value: fading from 0 to 1, a step of 0.25 sets alpha 0.25.
		RedTween.StepFunction(delegate(float t) { SetAlpha(graphics, from + (to - from) * t); }, time, ease, onComplete, delay);
	}

	private static void SetAlpha(Graphic[] graphics, float alpha)
	{
		for (int i = 0; i < graphics.Length; ++i)
		{
			if (graphics[i] == null)
			{
				continue;
			}
			Color c = graphics[i].color;
			// Only the alpha changes; the tint's RGB is kept.
			graphics[i].color = new Color(c.r, c.g, c.b, alpha);
		}
	}

	#endregion
}
