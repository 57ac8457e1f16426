/*
 * Holds three score thresholds for one level, which StarMap.GetStars reads in index order.
 */
using System;
[Serializable]
public class StarChart
{
    public int[] Stars = new int[3];
}
