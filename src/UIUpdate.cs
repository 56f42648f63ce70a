/*
 * Forwards Unity's per-frame Update to an assignable callback, doing nothing while the callback is
 * null.
 */
using System;
using UnityEngine;

public class UIUpdate : MonoBehaviour
{
    public Action UpdateCallback;

    private void Update()
    {
        if (UpdateCallback != null)
        {
            UpdateCallback();
        }
    }
}
