using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>Debug actions run by frame number during a battle (the scene's "TestRunner").</summary>
public class TestRunner : MonoBehaviour
{
    /// <summary>An action wired to the battle frame it runs on.</summary>
    [Serializable]
    public class DebugAction
    {
        public ulong frame;
        public UnityEvent action = new UnityEvent();
    }

    public List<DebugAction> actions = new List<DebugAction>();

    public void TryHandleDebugAction(ulong frame)
    {
        foreach (DebugAction debugAction in actions)
        {
            if (debugAction.frame == frame) debugAction.action.Invoke();
        }
    }
}
