/*
 * Instruction module that fades in inside the instruction dialog's scroll content, where its
 * Height is read to stack the modules. It also forwards a contact request to the active
 * InstructionDialog and opens the support URL from tuning.
 */
using UnityEngine;
using UnityEngine.UI;

public class INST_ModuleController : DialogController 
{
    public float Height;

    public override bool Initialize(string name)
    {
        // Every child Graphic is set to alpha 0 before base initialization, so the FadeContents
        // that follows brings them from invisible to full over 1.5 seconds instead of showing them
        // at full opacity first.
        Graphic[] graphics = gameObject.GetComponentsInChildren<Graphic>();
        for (int i = 0; i < graphics.Length; i++)
        {
            Color c = graphics[i].color;
            graphics[i].color = new Color(c.r, c.g, c.b, 0);
        }

        base.Initialize(name);
        FadeContents(gameObject, 0, 1, 1.5f, null, 0.5f, EaseType.EaseOutQuart);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        FadeContents(gameObject, 1, 0, 0.5f, Exited, 0, EaseType.EaseOutQuart);
    }

    public void ContactUs()
    {
        var instructionController = DialogManager.Instance.GetActiveDialog<InstructionController>("InstructionDialog");
        // If no InstructionDialog is active, the request only logs a warning.
        if (instructionController == null)
        {
            Debug.LogWarning("[INST_ContactUS]: could not get dialog instructionDialog");
        }
        else
        {
            instructionController.ShowContactSupport();    
        }
        
    }

    public void GotoWebSite()
    {
        Application.OpenURL(Game.Instance.Tuning.URL.SupportURL);
    }
}
