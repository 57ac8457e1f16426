/*
 * A test dialog that slides the whole object in from 1000 units below and back out. It reads three
 * text fields into integers and has a birthday form of day, month and year fields. Each SetIntN
 * parses its field into one slot of customInt. SendEvent builds an event name and value for a
 * 1-based button number and then calls SendBirthday.
 */
using UnityEngine.UI;
using UnityEngine;

public class TelemetryTestController : DialogController
{
    // Text Fields
    public GameObject Field1;
    public GameObject Field2;
    public GameObject Field3;
    /// <summary>
    /// One slot per input field: Field1 goes to index 0, Field2 to 1 and Field3 to 2.
    /// </summary>
    private int[] customInt = new int[3];
    private int custom1 = 0;
    private int custom2 = 0;
    private int custom3 = 0;

    public GameObject Month;
    public GameObject Day;
    public GameObject Year;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        // Moves the whole dialog 1000 units down so Enter's 1000-unit SlideUp brings it back; Exit
        // slides it down by the same amount.
        MoveBy(this.gameObject, new Vector3(0, -1000f, 0));

        return true;
    }

    public override void Enter()
    {
        base.Enter();
        SlideUp(this.gameObject, 1000, 0.5f, Entered, 0, EaseType.EaseOutQuart);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        SlideDown(this.gameObject, 1000, 0.5f, Exited, 0, EaseType.EaseOutQuad);
    }
    public override void Entered()
    { 
        base.Entered();
    }
    #region InputManagement
    public void SetInt1()
    {
        InputField inputText = Field1.GetComponent<InputField>();
        // Does nothing if the field has no InputField component; otherwise the text is parsed with
        // 0 passed as the fallback argument.
        if(inputText == null)
        {
            return;
        }
        customInt[0] = Utils.StringToInt(inputText.text, 0);
    }
    public void SetInt2()
    {
        InputField inputText = Field2.GetComponent<InputField>();
        if (inputText == null)
        {
            return;
        }
        customInt[1] = Utils.StringToInt(inputText.text, 0);
    }
    public void SetInt3()
    {
        InputField inputText = Field3.GetComponent<InputField>();
        if (inputText == null)
        {
            return;
        }
        customInt[2] = Utils.StringToInt(inputText.text, 0);
    }
    /// <summary>
    /// which is 1-based and must be 1 to 3: for example, 2 gives the name "Button2Pressed" and
    /// reads customInt[1].
    /// </summary>
    public void SendEvent(int which)
    {

        string eventName = "Button" + which + "Pressed";
        float eventValue = customInt[which - 1];
        SendBirthday();

        
    }
    #endregion

    public void SetBirthday()
    {
        InputField dayInput = Day.GetComponent<InputField>();
        InputField monthInput = Month.GetComponent<InputField>();
        InputField yearInput = Year.GetComponent<InputField>();
        // Returns early if any of the three fields lacks an InputField component.
        if (dayInput == null || monthInput == null || yearInput == null)
        {
            return;
        }


    }
    public void SendBirthday()
    {

    }
}
