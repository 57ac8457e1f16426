/*
 * Defines a coroutine delegate type that receives a queue of strings to download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTMLGenerator
{
    public delegate IEnumerator CoroutineFunction(Queue<string> toDownload);

    public static CoroutineFunction Coroutine { get { return null; }}
}
