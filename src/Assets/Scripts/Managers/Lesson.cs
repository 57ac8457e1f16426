using System;
using UnityEngine;

/// <summary>
/// The lesson window ("Lessons/Lesson" prefab): holds the lesson's module and steps through its frames.
/// </summary>
public class Lesson : MonoBehaviour
{
    public Transform ModuleParent;

    private LessonModule mModule;

    public void Initialize(LessonType type)
    {
        mModule = LessonManager.Instance.GetModule(type);
        if (mModule == null)
        {
            LessonManager.Instance.EndLesson();
            return;
        }

        mModule.transform.SetParent(ModuleParent != null ? ModuleParent : transform, false);
        mModule.Initialize();
        mModule.ShowFrame(0);
    }

    /// <summary>
    /// The player's "next" press: the next frame, or the end of the lesson after the last one.
    /// </summary>
    public void Next()
    {
        if (mModule != null && mModule.CurrentFrame + 1 < mModule.FrameCount)
        {
            mModule.ShowFrame(mModule.CurrentFrame + 1);
            return;
        }
        LessonManager.Instance.EndLesson();
    }

    public void Terminate(Action onDone)
    {
        if (mModule != null)
        {
            mModule.Terminate();
            Destroy(mModule.gameObject);
            mModule = null;
        }
        Destroy(gameObject);
        if (onDone != null)
        {
            onDone();
        }
    }
}
