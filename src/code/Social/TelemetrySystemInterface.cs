/*
 * Declares the single SendEvents contract that each analytics backend implements.
 */
using UnityEngine;

public abstract class TelemetrySystemInterface
{
    public abstract void SendEvents();
}
