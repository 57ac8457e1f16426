using UnityEngine;
using UnityEngine.UI;

// The quote and author texts a QuoteWidget edits.
public class QuoteObject : MonoBehaviour
{
    public RectTransform RTransform;
    public Text Quote;
    /// <summary>
    /// Each text has its own RectTransform; RTransform is the whole quote's.
    /// </summary>
    public RectTransform QuoteRTransform;
    public Text Author;
    public RectTransform AuthorRTransform;
}
