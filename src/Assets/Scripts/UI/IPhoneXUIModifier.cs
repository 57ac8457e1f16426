/*
 * On Awake, when Globals.IsiPhoneX is true, the object's RectTransform is overwritten with the
 * layout values set in the inspector. Otherwise it is left as it is.
 */
using UnityEngine;

public class IPhoneXUIModifier : MonoBehaviour {


    public Vector2 AnchorMin;
    public Vector2 AnchorMax;
    public Vector2 AnchoredPosition;
    public Vector2 SizeDelta;
    public Vector2 Pivot;

    private void Awake()
    {
        if (! Globals.IsiPhoneX)
        {
            return;
        }

        RectTransform rt = gameObject.GetComponent<RectTransform>();
        if (rt == null)
        {
            return;
        }

        // Anchors are set first, then pivot, position and size, so the final rect uses exactly the
        // configured values.
        rt.anchorMin = AnchorMin;
        rt.anchorMax = AnchorMax;

        rt.pivot = Pivot;
        rt.anchoredPosition = AnchoredPosition;
        rt.sizeDelta = SizeDelta;
    }
}
