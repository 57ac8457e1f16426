using UnityEngine;

/// <summary>
/// A step on the grid: x to the right, y down the rows (row 0 is the top of the board).
/// </summary>
public class Direction
{
    public int x;
    public int y;

    public static Direction up { get { return new Direction(0, -1); } }
    public static Direction down { get { return new Direction(0, 1); } }
    public static Direction right { get { return new Direction(1, 0); } }

    public Direction()
    {
        x = 0;
        y = 0;
    }

    public Direction(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// The four neighbours in turn: 0 up, 1 right, 2 down, 3 left.
    /// </summary>
    public Direction(int index)
    {
        switch (((index % 4) + 4) % 4)
        {
            case 0: x = 0; y = -1; break;
            case 1: x = 1; y = 0; break;
            case 2: x = 0; y = 1; break;
            default: x = -1; y = 0; break;
        }
    }

    public Direction Opposite { get { return new Direction(-x, -y); } }

    // a quarter turn clockwise on screen (rows grow downwards)
    public Direction RightOf { get { return new Direction(-y, x); } }

    public Direction LeftOf { get { return new Direction(y, -x); } }

    public Direction Add(Direction d)
    {
        return new Direction(x + d.x, y + d.y);
    }

    public Direction Subtract(Direction d)
    {
        return new Direction(x - d.x, y - d.y);
    }

    public Direction Multiply(int m)
    {
        return new Direction(x * m, y * m);
    }

    public void Reverse()
    {
        x = -x;
        y = -y;
    }

    public bool Equals(Direction d)
    {
        return d != null && d.x == x && d.y == y;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as Direction);
    }

    public override int GetHashCode()
    {
        return (x * 397) ^ y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
