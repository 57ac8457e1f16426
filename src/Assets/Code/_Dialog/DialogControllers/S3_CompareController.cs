/*
 * Displays multi-line text in a scroll view as one Text object per line. Any line that does not
 * match the line at the same index in a comparison string is painted red. LoadText splits the
 * input on '\n', creates each line through MakeTextLine and checks it with CompareLines. It then
 * sizes the scroll content to the widest line and the line count, never smaller than the scroll
 * view, and finally stretches the scroller to fill its parent.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class S3_CompareController : DialogModule
{
    [SerializeField]
    private RectTransform _scrollerRect;
    [SerializeField]
    private RectTransform _contentRect;
    public ScrollRect Scroller;

    private List<Text> mLines;

    public override void Initialize(string name, DialogController parent, Vector2 pos)
    {
        base.Initialize(name, parent, pos);
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public void LoadText(string input, string compareTo = "", int textSize = 18)
    {
        // Lines are spaced at 1.2 times the font size, rounded up, so size 18 gives 22 units.
        float lineHeight = Mathf.Ceil(textSize * 1.2f);
        mLines = new List<Text>();


        StringBuilder builder = new StringBuilder();
        int lineCount = 0;
        float maxWidth = 0;

        // The loop runs one past the end so a last line without a trailing newline is still
        // emitted. A '\n' always emits, so consecutive newlines produce empty lines, but nothing
        // follows a final '\n'.
        for (int i = 0; i <= input.Length; ++i)
        {
            if (i == input.Length ? builder.Length > 0 : input[i] == '\n')
            {
                var textLine = MakeTextLine(textSize, lineHeight, lineCount);

                // lineCount has not been incremented yet, so the comparison index is zero-based.
                if (!CompareLines(builder.ToString(), lineCount, compareTo))
                {
                    textLine.color = Color.red;
                }

                lineCount++;
                textLine.text = builder.ToString();
                if (textLine.preferredWidth > maxWidth)
                {
                    maxWidth = textLine.preferredWidth;
                }
                mLines.Add(textLine);
                builder.Remove(0, builder.Length);
            }
            else if (i < input.Length)
            {
                builder.Append(input[i]);
            }
        }

        // The scroller size is read before it is stretched below. Content gets 10 units of width
        // padding but never shrinks below that size.
        Vector2 sizingValue = _scrollerRect.sizeDelta;
        Vector2 newSize = new Vector2(maxWidth + 10, lineCount * lineHeight);
        if (newSize.x < sizingValue.x)
        {
            newSize.x = sizingValue.x;
        }
        if (newSize.y < sizingValue.y)
        {
            newSize.y = sizingValue.y;
        }
        _contentRect.sizeDelta = newSize;
        // 0..1 anchors with a zero sizeDelta make the scroller fill its parent with no inset.
        _scrollerRect.anchorMax = Vector2.one;
        _scrollerRect.anchorMin = Vector2.zero;
        _scrollerRect.sizeDelta = Vector2.zero;
    }

    private bool CompareLines(string line, int lineCount, string toCheck)
    {
        // An empty comparison string accepts every line, so with no compareTo nothing turns red.
        if (toCheck == string.Empty)
        {
            return true;
        }

        for (int i = 0; i < toCheck.Length; ++i)
        {
            if (lineCount == 0)
            {
                for (int j = 0; j < line.Length; ++j)
                {
                    if (toCheck.Length <= (i + j))
                    {
                        return false;
                    }
                    if (line[j] != toCheck[i + j])
                    {
                        return false;
                    }
                }
                return i + line.Length == toCheck.Length || toCheck[i + line.Length] == '\n';
            }
            else
            {
                if (toCheck[i] == '\n')
                {
                    lineCount--;
                }
            }
        }
        // Reached when the loop runs out before reaching the wanted line, so input lines beyond
        // those in toCheck are marked red.
        return false;
    }

    private Text MakeTextLine(int textSize, float uiSize, int lineCount)
    {
        // The font is loaded from Resources by path on every call.
        Font font = Resources.Load<Font>("Fonts/HelveticaNeue");
        GameObject lineObj = new GameObject("Line", typeof(RectTransform));
        RectTransform lineRect = lineObj.GetComponent<RectTransform>();
        lineRect.sizeDelta = new Vector2(0, uiSize);
        lineRect.anchorMin = new Vector2(0, 1);
        lineRect.anchorMax = new Vector2(1, 1);
        lineRect.pivot = new Vector2(0.5f, 1);
        lineRect.anchoredPosition = new Vector2(5, -uiSize * lineCount);
        lineObj.transform.SetParent(_contentRect.transform, false);
        Text textUI = lineObj.AddComponent<Text>();
        textUI.fontSize = textSize;
        textUI.color = Color.black;
        textUI.font = font;
        return textUI;
    }
}
