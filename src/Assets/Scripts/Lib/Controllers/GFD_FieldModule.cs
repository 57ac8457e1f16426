/*
 * Dialog module that holds an input field and a title; SetData writes the given string into the
 * input field.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFD_FieldModule : DialogModule
{
	public	InputField Field;
	public	Text	Title;

	// Use this for initialization
	public override void Initialize (string name, DialogController parent, Vector2 pos)
	{
	    base.Initialize(name, parent, pos);
	}


	public override void Terminate () { }

    public void SetData(string s)
    {
        Field.text = s;
    }
}
