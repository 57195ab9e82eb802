/*
 * Spins the object about its forward axis by a tenth of RotateValue whenever the system clock's
 * millisecond field has moved at least TimeStamp from its last reading, resetting rotation on
 * enable.
 */
using UnityEngine;
using System;

public class RotateWidgetNotTimeScale : MonoBehaviour
{
	public float RotateValue = 2.0f;
    int lastTime = 0;
    public int TimeStamp = 50;
    
    void OnEnable()
    {
        lastTime = DateTime.Now.Millisecond;
        transform.localRotation = Quaternion.identity;
    }

    void Update()
    {
        if (Mathf.Abs(DateTime.Now.Millisecond - lastTime) >= TimeStamp)
        {
            transform.RotateAround(transform.forward, RotateValue * 0.1f);
            lastTime = DateTime.Now.Millisecond;
        }
    }
}
