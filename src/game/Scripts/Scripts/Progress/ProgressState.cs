/*
 * Small value types that store a pie, slice and index position, and a quote's favourite flag and
 * theme.
 */
using System;
using UnityEngine;

public struct PiePosition
{
    public int Pie;
    public int Slice;
    public int Index;

    public PiePosition(int pie, int slice, int index)
    {
        Pie = pie;
        Slice = slice;
        Index = index;
    }
}

public struct QuoteState
{
    public bool Favorite;
    public LifeFocusType Theme;

    public QuoteState(bool fav, LifeFocusType theme)
    {
        Favorite = fav;
        Theme = theme;
    }
}
