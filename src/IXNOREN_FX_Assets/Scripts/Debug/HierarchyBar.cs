/*
 * Setup must run first, because it stores the generator and the bar that the other methods use,
 * and it forgets all earlier rows. Each built widget is mapped to its row, so removing a widget
 * destroys only that row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The card generator's layer list: each image layer gets its picture object on the card and a row in the bar.
public static class HierarchyBar
{
    static CardGeneratorManager sCardGenerator;
    static Transform sBar;
    static Dictionary<BaseWidget, GameObject> sRows = new Dictionary<BaseWidget, GameObject>();

    public static void Setup(CardGeneratorManager cardGen, Transform bar)
    {
        sCardGenerator = cardGen;
        sBar = bar;
        sRows.Clear();
    }

    public static void BuildHierarchyControl(ImageWidget widget)
    {
        ImageObject image = sCardGenerator.CreateImageObject();
        widget.Ctor(sCardGenerator, image, sCardGenerator.ImageNames, sCardGenerator.ImagesPath, sCardGenerator.Colors);

        // Names come from the current row count, so with two rows the new one is named "Layer2"
        // and labelled "Image 3".
        GameObject row = new GameObject("Layer" + sRows.Count, new System.Type[] { typeof(RectTransform) });
        row.transform.SetParent(sBar, false);
        Text label = row.AddComponent<Text>();
        label.text = "Image " + (sRows.Count + 1);
        sRows[widget] = row;
    }

    public static void RemoveWidgetLayer(BaseWidget widget)
    {
        GameObject row;
        if (sRows.TryGetValue(widget, out row))
        {
            // A widget that has no row is ignored.
            sRows.Remove(widget);
            Object.Destroy(row);
        }
    }
}
