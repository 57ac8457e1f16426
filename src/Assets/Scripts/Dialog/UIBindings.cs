using UnityEngine;
using UnityEngine.UI;
using System;
using System.Reflection;

/// <summary>
/// Data binding of dialog properties to their UI. A dialog or module property (or public field) X is shown by
/// the objects named X inside that dialog: a string/number in their Text, a bool as their active state,
/// a Sprite in their Image, a Color on their Graphic. Refresh(X) re-reads X into every shown dialog that has it.
/// </summary>
public class UIBindings
{
	private static UIBindings _instance;

	public static UIBindings Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new UIBindings();
			}
			return _instance;
		}
	}

	public void Refresh(string propertyName)
	{
		Transform ui = DialogManager.Instance.UIParent;
		RefreshUnder(ui, propertyName);

		Transform tutorial = DialogManager.Instance.TutorialParent;
		if (tutorial != ui)
		{
			RefreshUnder(tutorial, propertyName);
		}
	}

	/// <summary>
	/// Fills every bound value of a dialog as it is shown: each property of its dialog and module classes (a string,
	/// number, bool, Sprite or Color) that has objects of its name.
	/// </summary>
	public void Bind(Transform dialog)
	{
		Transform[] nodes = dialog.GetComponentsInChildren<Transform>(true);
		MonoBehaviour[] owners = dialog.GetComponentsInChildren<MonoBehaviour>(true);
		for (int i = 0; i < owners.Length; ++i)
		{
			if (!(owners[i] is DialogController) && !(owners[i] is DialogModule))
			{
				continue;
			}
			PropertyInfo[] props = owners[i].GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
			for (int j = 0; j < props.Length; ++j)
			{
				Type declaring = props[j].DeclaringType;
				Type t = props[j].PropertyType;
				bool bindable = t == typeof(string) || t == typeof(int) || t == typeof(float) || t == typeof(bool) || t == typeof(Sprite) || t == typeof(Color);
				if (!bindable || declaring == typeof(DialogController) || declaring == typeof(DialogModule) || declaring.Assembly != typeof(UIBindings).Assembly)
				{
					continue;
				}
				object value = null;
				for (int k = 0; k < nodes.Length; ++k)
				{
					if (nodes[k].name == props[j].Name && nodes[k] != owners[i].transform && nodes[k].IsChildOf(owners[i].transform)
					    && (value != null || TryGetValue(owners[i], props[j].Name, out value, true)))
					{
						Apply(nodes[k].gameObject, value);
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes a value edited in a view (an editor drop-down or text field) back to the property of that name on its dialog.
	/// </summary>
	public void Store(Component view, string propertyName, object value)
	{
		DialogController owner = view.GetComponentInParent<DialogController>();
		PropertyInfo prop = owner != null ? owner.GetType().GetProperty(propertyName) : null;
		if (prop != null && prop.CanWrite)
		{
			prop.SetValue(owner, value, null);
		}
	}

	private void RefreshUnder(Transform root, string propertyName)
	{
		if (root == null)
		{
			return;
		}

		MonoBehaviour[] owners = root.GetComponentsInChildren<MonoBehaviour>(true);
		for (int i = 0; i < owners.Length; ++i)
		{
			MonoBehaviour owner = owners[i];
			if (!(owner is DialogController) && !(owner is DialogModule))
			{
				continue;
			}

			object value;
			if (!TryGetValue(owner, propertyName, out value))
			{
				continue;
			}

			Transform[] nodes = owner.GetComponentsInChildren<Transform>(true);
			for (int j = 0; j < nodes.Length; ++j)
			{
				if (nodes[j].name == propertyName && nodes[j] != owner.transform)
				{
					Apply(nodes[j].gameObject, value);
				}
			}
		}
	}

	// quiet: a dialog shown before its SetUp (PowerUpStoreController) has nothing to read yet; its SetUp refreshes the values.
	private bool TryGetValue(object owner, string propertyName, out object value, bool quiet = false)
	{
		value = null;
		Type type = owner.GetType();
		try
		{
			PropertyInfo prop = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
			if (prop != null && prop.CanRead)
			{
				value = prop.GetValue(owner, null);
				return true;
			}
			FieldInfo field = type.GetField(propertyName, BindingFlags.Public | BindingFlags.Instance);
			if (field != null)
			{
				value = field.GetValue(owner);
				return true;
			}
		}
		catch (Exception e)
		{
			if (!quiet)
			{
				Logger.Log("UIBindings: could not read " + type.Name + "." + propertyName + ": " + e.Message, 3, LogTag.Dialogs);
			}
		}
		return false;
	}

	private void Apply(GameObject target, object value)
	{
		if (value is bool)
		{
			target.SetActive((bool)value);
			return;
		}

		if (value is Sprite)
		{
			Image image = target.GetComponent<Image>();
			if (image != null)
			{
				image.sprite = (Sprite)value;
			}
			return;
		}

		if (value is Color)
		{
			Graphic graphic = target.GetComponent<Graphic>();
			if (graphic != null)
			{
				graphic.color = (Color)value;
			}
			return;
		}

		Text text = target.GetComponent<Text>();
		if (text != null)
		{
			text.text = value != null ? value.ToString() : string.Empty;
		}
	}
}
