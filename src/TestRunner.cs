using UnityEngine;

/// <summary>Debug actions run by frame number during a battle (the scene's "TestRunner").</summary>
public class TestRunner : MonoBehaviour
{
    public void TryHandleDebugAction(ulong frame)
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }
}
