// Stand-in for UnityToolbag's Dispatcher: runs an action on the main loop, in the next frame.
using System;
using UnityEngine;

namespace UnityToolbag
{
    public class Dispatcher : MonoBehaviour
    {
        public static void InvokeAsync(Action action) { EngineLoop.Post(action); }
    }
}
