/*
 * Base component for one letter drawn with a TextMesh. Initialize resets the color to white and
 * hides the letter object. Update calls UpdateLetter every frame. Subclasses override that method
 * and the empty reveal, hide and activation hooks.
 */
using UnityEngine;

public class BaseLetter : MonoBehaviour
{
    public GameObject LetterObj;
    public TextMesh LetterMesh;
    public string ResourceTag;

    protected string _letter;
    protected char _character;
    public bool Visible;

    protected Color mColor;
    public char Character { get { return _character; } }

    public virtual void Initialize()
    {
        mColor = Color.white;
        Visible = false;
        LetterObj.SetActive(false);
    }

    void Update()
    {
        UpdateLetter();
    }

    public virtual void UpdateLetter()
    {

    }

    public void SetFont(string font)
    {
        // Loads the font from a Fonts folder under Resources. Both the font and its material are
        // applied, because the renderer draws the text with the font's material.
        Font font1 = Resources.Load("Fonts/" + font) as Font;
        MeshRenderer meshRenderer = LetterObj.GetComponent<MeshRenderer>();
        LetterMesh.font = font1;
        meshRenderer.GetComponent<Renderer>().material = font1.material;
    }

    public virtual void SetLetter(string letter)
    {
        _letter = letter;
        // Only the first character is stored in Character; an empty string throws at this line.
        _character = letter.ToCharArray()[0];
        LetterMesh.text = letter;
    }

    public void SetSize(float height)
    {
        LetterObj.transform.localScale = Vector3.one * height;
    }

    public virtual void SetColor(Color c)
    {
        mColor = c;
    }

    public virtual void SetActive(bool visible)
    {
    }

    public virtual void Reveal(bool instant, float delay, float time) { }

    public virtual void Hide(bool instant, float delay, float time, System.Action endAction) { }
}
