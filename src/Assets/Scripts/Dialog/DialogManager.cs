/*
 * Manages every dialog from one lazily created instance. mDialogs holds the controllers in show
 * order, with a reshown dialog moved to the end. ShowDialog reuses a live dialog of the same name
 * or instantiates a new one, then hands it to the controller's life cycle. Remove and Hide only
 * call Exit; the controller's Exited comes back to Discard or deactivates itself. SortDialogs
 * turns SortingOrder and show order into sibling order. DisableDialogs and EnableDialogs share
 * mDisabled to restore input.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Owns the dialogs: creates them from their prefabs in Resources/Dialogs/&lt;name&gt; under the UI canvas
/// ("UICanvas" in the boot scene) or the tutorial canvas (TutorialsContainer.UICanvas), runs their
/// Initialize/Enter/Exit life cycle and keeps them in show order.
/// </summary>
public class DialogManager
{
	public const string kUICanvasName = "UICanvas";

	private static DialogManager _instance;

	private List<DialogController> mDialogs = new List<DialogController>();
	/// <summary>
	/// Holds only the Selectables this class turned off, so EnableDialogs leaves controls that were
	/// already non-interactable as they were.
	/// </summary>
	private List<Selectable> mDisabled = new List<Selectable>();
	private Transform mUIParent;
	private Transform mTutorialParent;

	public static DialogManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DialogManager();
			}
			return _instance;
		}
	}

	#region Canvases

	public Transform UIParent
	{
		get
		{
			// Unity's overloaded null test is also true once the canvas is destroyed, so after a
			// scene change the canvas is found and set up again.
			if (mUIParent == null)
			{
				SetupUIParent();
			}
			return mUIParent;
		}
	}

	public Transform TutorialParent
	{
		get
		{
			if (mTutorialParent == null)
			{
				TutorialsContainer container = UnityEngine.Object.FindObjectOfType<TutorialsContainer>();
				if (container != null && container.UICanvas != null)
				{
					mTutorialParent = container.UICanvas.transform;
				}
				else
				{
					Logger.Log("No TutorialsContainer found, tutorial dialogs go to the UI canvas", 2, LogTag.Dialogs);
					// This fallback is not cached, so a TutorialsContainer that appears later is
					// still picked up.
					return UIParent;
				}
			}
			return mTutorialParent;
		}
	}

	public float UIScale
	{
		get { return UIParent.lossyScale.y; }
	}

	public Vector2 UISize
	{
		get
		{
			RectTransform rt = UIParent as RectTransform;
			// A root canvas's sizeDelta is its size in canvas units. The screen size in pixels is
			// used only when the parent has no RectTransform.
			return rt != null ? rt.sizeDelta : new Vector2(Screen.width, Screen.height);
		}
	}

	public bool ModalActive
	{
		get
		{
			for (int i = 0; i < mDialogs.Count; ++i)
			{
				// An Alert still playing its exit animation counts as modal until Exited.
				if (mDialogs[i] != null && mDialogs[i].Type == DialogType.Alert && !mDialogs[i].IsExited)
				{
					return true;
				}
			}
			return false;
		}
	}

	// The UI canvas is a Screen Space - Camera canvas on the "UI" camera whose CanvasScaler keeps its reference
	// width: its reference height follows the screen's aspect, and one canvas unit is UIScale world units.
	private void SetupUIParent()
	{
		GameObject canvasObject = GameObject.Find(kUICanvasName);
		if (canvasObject == null)
		{
			Logger.Log("Error! No " + kUICanvasName + " in the scene, creating one", 3, LogTag.Dialogs);
			canvasObject = new GameObject(kUICanvasName, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
		}
		mUIParent = canvasObject.transform;

		CanvasScaler scaler = canvasObject.GetComponent<CanvasScaler>();
		if (scaler != null && scaler.referenceResolution.x > 0f)
		{
			float aspect = (float)Screen.width / (float)Screen.height;
			// Example: reference width 1080 on a 1440x2560 screen gives aspect 0.5625 and a
			// reference height of round(1080 / 0.5625) = 1920.
			scaler.referenceResolution = new Vector2(scaler.referenceResolution.x, Mathf.Round(scaler.referenceResolution.x / aspect));
		}

		Canvas canvas = canvasObject.GetComponent<Canvas>();
		Camera cam = CameraManager.Instance.GetCamera("UI");
		// A camera already set on the canvas is left as it is.
		if (canvas != null && cam != null && canvas.worldCamera == null)
		{
			canvas.worldCamera = cam;
		}
		// This forces a canvas update, so UISize and UIScale read right after reflect the new
		// reference resolution.
		Canvas.ForceUpdateCanvases();
	}

	#endregion

	#region Show

	public DialogController Show(string name, Action onShown = null)
	{
		// With no parent given, ShowDialog uses the UI canvas, except that Tutorial-type dialogs
		// are moved to the tutorial canvas.
		return ShowDialog(name, null, null, onShown);
	}

	public DialogController Show(string name, CanvasTarget target, Action onShown = null)
	{
		return ShowDialog(name, ParentFor(target), null, onShown);
	}

	public T Show<T>(string name, Action<T> setup = null, Action onShown = null) where T : DialogController
	{
		return ShowDialog(name, null, Setup(setup), onShown) as T;
	}

	public T Show<T>(string name, CanvasTarget target, Action onShown = null) where T : DialogController
	{
		return ShowDialog(name, ParentFor(target), null, onShown) as T;
	}

	public T Show<T>(string name, CanvasTarget target, Action<T> setup, Action onShown = null) where T : DialogController
	{
		return ShowDialog(name, ParentFor(target), Setup(setup), onShown) as T;
	}

	private Transform ParentFor(CanvasTarget target)
	{
		return target == CanvasTarget.Tutorial ? TutorialParent : UIParent;
	}

	private static Action<DialogController> Setup<T>(Action<T> setup) where T : DialogController
	{
		if (setup == null)
		{
			return null;
		}
		return delegate(DialogController dialog)
		{
			T typed = dialog as T;
			if (typed == null)
			{
				// On a type mismatch the setup is skipped, but the dialog is still shown.
				Logger.Log("Error! Dialog " + dialog.Name + " is not a " + typeof(T).Name, 3, LogTag.Dialogs);
				return;
			}
			setup(typed);
		};
	}

	private DialogController ShowDialog(string name, Transform parent, Action<DialogController> setup, Action onShown)
	{
		// Dialogs being removed are ignored. Showing a name during its removal exit creates a
		// second instance alongside it.
		DialogController dialog = Find(name, false);
		if (dialog != null)
		{
			if (setup != null)
			{
				setup(dialog);
			}
			// shown again (the HUD after the out-of-moves offer): its bound values are read anew, as when it was first shown
			UIBindings.Instance.Bind(dialog.transform);

			// When the dialog is already fully shown, onShown runs synchronously and Enter is not
			// repeated.
			if (dialog.IsEntered && !dialog.IsExiting)
			{
				if (onShown != null)
				{
					onShown();
				}
				return dialog;
			}

			// Otherwise onShown waits for the next Entered. While an enter is already running,
			// only the callback is queued.
			dialog.mShownActions.Add(onShown);
			if (!dialog.IsEntering)
			{
				dialog.gameObject.SetActive(true);
				// Moving the dialog to the end of the list makes it the newest, so SortDialogs
				// draws it above others of the same SortingOrder.
				mDialogs.Remove(dialog);
				mDialogs.Add(dialog);
				SortDialogs();
				dialog.Enter();
			}
			return dialog;
		}

		GameObject obj = CreateFromPrefab(name, parent != null ? parent : UIParent);
		if (obj == null)
		{
			return null;
		}

		dialog = obj.GetComponent<DialogController>();
		if (dialog == null)
		{
			Logger.Log("Error! Dialog prefab " + name + " has no DialogController", 3, LogTag.Dialogs);
			UnityEngine.Object.Destroy(obj);
			return null;
		}

		if (parent == null && dialog.Type == DialogType.Tutorial)
		{
			// false keeps the prefab's local layout rather than its world position.
			obj.transform.SetParent(TutorialParent, false);
		}

		// The dialog is listed before setup and Initialize run, so Find sees it from inside them.
		mDialogs.Add(dialog);
		// the setup first: Initialize lays the dialog out from what it sets (TutorialAlertController, GenericChoiceDialog.UseText)
		if (setup != null)
		{
			setup(dialog);
		}
		dialog.Initialize(name);
		UIBindings.Instance.Bind(dialog.transform);
		SortDialogs();

		dialog.mShownActions.Add(onShown);
		dialog.Enter();
		return dialog;
	}

	internal GameObject CreateFromPrefab(string name, Transform parent)
	{
		// The dialog folder is searched first, then the in-game editor folder.
		GameObject prefab = Resources.Load<GameObject>(PlatformSettings.kDialogFolder + "/" + name);
		if (prefab == null)
		{
			prefab = Resources.Load<GameObject>(PlatformSettings.kInGameEditorDialogFolder + "/" + name);
		}
		if (prefab == null)
		{
			Logger.Log("Error! Could not find dialog prefab " + PlatformSettings.kDialogFolder + "/" + name, 3, LogTag.Dialogs);
			return null;
		}

		GameObject obj = UnityEngine.Object.Instantiate(prefab, parent, false);
		// The instance takes the requested name instead of Unity's "(Clone)" suffix.
		obj.name = name;
		return obj;
	}

	#endregion

	#region Remove and Hide

	public void Remove(string name, Action onRemoved = null)
	{
		// Terminating dialogs are included, so a second Remove during the exit joins the first. An
		// unknown name calls onRemoved at once.
		DialogController dialog = Find(name, true);
		if (dialog == null)
		{
			if (onRemoved != null)
			{
				onRemoved();
			}
			return;
		}

		dialog.mRemovedActions.Add(onRemoved);
		// A dialog already being removed only gains the callback; Exit is not called again.
		if (dialog.Terminating)
		{
			return;
		}

		if (dialog.IsExited)
		{
			// A hidden dialog has no exit to play and is destroyed at once.
			Discard(dialog);
			return;
		}
		dialog.Exit(true);
	}

	public void Hide(string name)
	{
		// Dialogs being removed are not found here. A hidden dialog stays listed and inactive
		// until shown or removed.
		DialogController dialog = Find(name, false);
		if (dialog == null || dialog.IsExiting || dialog.IsExited)
		{
			return;
		}
		dialog.Exit(false);
	}

	internal void Discard(DialogController dialog)
	{
		mDialogs.Remove(dialog);
		// Order: unlisted, modules terminated, deactivated, Destroy requested, then removal
		// callbacks. Destroy itself completes at the end of the frame.
		dialog.Terminate();
		// no Update of a removed dialog before the end of the frame destroys it (GameInfoController reads the level that is gone)
		dialog.gameObject.SetActive(false);
		UnityEngine.Object.Destroy(dialog.gameObject);

		List<Action> actions = new List<Action>(dialog.mRemovedActions);
		dialog.mRemovedActions.Clear();
		for (int i = 0; i < actions.Count; ++i)
		{
			if (actions[i] != null)
			{
				actions[i]();
			}
		}
	}

	#endregion

	#region Queries

	public bool IsActiveUI(string name)
	{
		DialogController dialog = Find(name, true);
		// A dialog that is still exiting, even one being removed, counts as active until Exited.
		return dialog != null && !dialog.IsExited;
	}

	public DialogController GetActiveDialog(string name)
	{
		DialogController dialog = Find(name, true);
		if (dialog == null || dialog.IsExited)
		{
			return null;
		}
		return dialog;
	}

	public T GetActiveDialog<T>(string name) where T : DialogController
	{
		return GetActiveDialog(name) as T;
	}

	public DialogController ForceGetDialog(string name)
	{
		// Returns hidden dialogs too, and, failing a live one, a dialog being removed.
		return Find(name, true);
	}

	// The newest dialog of that name that is not being removed; else (withTerminating) the one being removed.
	private DialogController Find(string name, bool withTerminating)
	{
		DialogController terminating = null;
		for (int i = mDialogs.Count - 1; i >= 0; --i)
		{
			DialogController dialog = mDialogs[i];
			if (dialog == null)
			{
				// Destroyed dialogs read as null and are pruned as the list is searched. Walking
				// backwards keeps RemoveAt from skipping entries.
				mDialogs.RemoveAt(i);
				continue;
			}
			if (dialog.Name != name)
			{
				continue;
			}
			if (!dialog.Terminating)
			{
				return dialog;
			}
			if (terminating == null)
			{
				terminating = dialog;
			}
		}
		return withTerminating ? terminating : null;
	}

	#endregion

	#region Modules

	public DialogController AddModuleOld(string prefab, DialogController parent, GameObject area)
	{
		// With no area given, the module goes under the parent dialog itself. Old-style modules
		// are not added to mDialogs, so Find and SortDialogs never see them.
		Transform areaTransform = area != null ? area.transform : parent.transform;
		GameObject obj = CreateFromPrefab(prefab, areaTransform);
		if (obj == null)
		{
			return null;
		}

		DialogController module = obj.GetComponent<DialogController>();
		if (module == null)
		{
			Logger.Log("Error! Module prefab " + prefab + " has no DialogController", 3, LogTag.Dialogs);
			UnityEngine.Object.Destroy(obj);
			return null;
		}

		parent.AttachModule(module);
		module.Initialize(prefab);
		module.Enter();
		return module;
	}

	public void RemoveModuleOld(DialogController module, DialogController parent)
	{
		if (module == null || module.Terminating)
		{
			return;
		}
		// Setting ModuleParent lets Exited remove the module from that parent's list.
		module.ModuleParent = parent;
		module.Exit(true);
	}

	#endregion

	#region Ordering and Input

	// Dialogs are drawn in sibling order: keep them ordered by SortingOrder, then by show order.
	internal void SortDialogs()
	{
		// The insertion sort steps back only past strictly larger orders, so equal orders keep
		// show order. Example: [HUD 0, Alert 100, Shop 0] becomes [HUD, Shop, Alert], and Alert is
		// moved last, so it is drawn on top.
		List<DialogController> sorted = new List<DialogController>();
		for (int i = 0; i < mDialogs.Count; ++i)
		{
			if (mDialogs[i] == null)
			{
				continue;
			}
			int at = sorted.Count;
			while (at > 0 && sorted[at - 1].SortingOrder > mDialogs[i].SortingOrder)
			{
				--at;
			}
			sorted.Insert(at, mDialogs[i]);
		}
		for (int i = 0; i < sorted.Count; ++i)
		{
			sorted[i].transform.SetAsLastSibling();
		}
	}

	public void DisableDialogs(string except)
	{
		// Earlier disables are undone first, so repeated calls do not stack. Every dialog with the
		// excepted name stays usable, and inactive children are included.
		EnableDialogs();
		for (int i = 0; i < mDialogs.Count; ++i)
		{
			if (mDialogs[i] == null || mDialogs[i].Name == except)
			{
				continue;
			}
			Selectable[] selectables = mDialogs[i].GetComponentsInChildren<Selectable>(true);
			for (int j = 0; j < selectables.Length; ++j)
			{
				if (selectables[j].interactable)
				{
					selectables[j].interactable = false;
					mDisabled.Add(selectables[j]);
				}
			}
		}
	}

	public void EnableDialogs()
	{
		for (int i = 0; i < mDisabled.Count; ++i)
		{
			if (mDisabled[i] != null)
			{
				mDisabled[i].interactable = true;
			}
		}
		mDisabled.Clear();
	}

	#endregion
}
