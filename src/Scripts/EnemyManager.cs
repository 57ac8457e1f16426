/*
 * Empty class whose only member is a constructor that does nothing.
 */
using WELLEZA;
using System.Runtime.CompilerServices;
using UnityEngine;

public class EnemyManager
{
    public EnemyManager()
    {
    }
}
