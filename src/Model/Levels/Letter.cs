/*
 * Holds one letter's type, its actual and standard values and its status flags; the three-argument
 * constructor sets the values and derives the flags, while the parameterless one leaves every flag
 * false and both values zero.
 */
using System;

public class Letter
{
    public LetterType Type;
    public bool Useful;
    public bool Available;
    public bool Untried;
    public bool Locked;
    public bool ItemLocked;
    public float ActualValue;
    public float StandardValue;

    public Letter() {}

    // ----------------------------------------------------
    // Constructor
    // ----------------------------------------------------
    public Letter( LetterType type, float actual, float standard )
    {
        Type = type;
        ActualValue = actual;
        StandardValue = standard;

        // Only a strictly positive actual value makes the letter useful, so zero or negative
        // values leave it not useful.
        Useful = ActualValue > 0 ? true : false;

        Available = true;
        Untried = true;
        Locked = false;
        ItemLocked = false;
    }
}
