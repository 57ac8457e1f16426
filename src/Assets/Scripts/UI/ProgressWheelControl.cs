/*
 * Shows which slices of the current pie are complete. Initialize stores the progress point, hides
 * the main wheel and calls SetPieces. SetPieces hides every slice, then turns on the slice for
 * each theme completed in the current pie.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProgressWheelControl : MonoBehaviour
{
    public List<SliceControl> Slices;
    public GameObject MainWheel;
    public GameObject ProgressWheel;
    bool RotateSlice;

    ProgressPoint mData;

    float mStartAngle;
    float mLastRotVal;

    public ProgressPoint MapMarkerData { get { return mData; } }

    void Start()
    {
    }

    void Update()
    {

    }

    public void Initialize(ProgressPoint data)
    {
        this.mData = data;
        MainWheel.SetActive(false);

        SetPieces();
    }

    public void SetPieces()
    {
        for (int i = 0; i < Slices.Count; i++)
        {
            Slices[i].SetActive(false);
        }

        for (int i = 0; i < Game.Instance.Progress.CurrentPie.Completed.Count; i++)
        {
            GetSlice(Game.Instance.Progress.CurrentPie.Completed[i]).SetActive(true);
        }
    }

    /// <summary>
    /// Maps each theme to a fixed slot in Slices, Nature at 0 through Creativity at 5. Any other
    /// value falls back to slot 0. Slices must hold six entries for every theme to resolve.
    /// </summary>
    SliceControl GetSlice(LifeFocusType theme)
    {
        switch (theme)
        {
            case LifeFocusType.Nature:
            return Slices[0];

            case LifeFocusType.Spirituality:
            return Slices[1];

            case LifeFocusType.Wellness:
            return Slices[2];

            case LifeFocusType.Knowledge:
            return Slices[3];

            case LifeFocusType.Love:
            return Slices[4];

            case LifeFocusType.Creativity:
            return Slices[5];
        }

        return Slices[0];
    }

}
