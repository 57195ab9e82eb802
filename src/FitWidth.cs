/*
 * On wake, scales the object so a layout designed for DefaultWidth by DefaultHeight fills the
 * screen's long side, using the short side as the reference.
 */
using UnityEngine;

public class FitWidth : MonoBehaviour {
    public int DefaultWidth = 800;
    public int DefaultHeight = 450;
    // Use this for initialization
    void Awake()
	{
        float Short;
        float Long;
        if (Screen.height < Screen.width)
        {
            Short = Screen.height;
            Long = Screen.width;
        }
        else
        {
            Short = Screen.width;
            Long = Screen.height;
        }

        float h = Short / DefaultHeight;
        // Example with the defaults on a 2400x1080 screen: h = 2.4, so w = 2400 / 1920 = 1.25.
        float w = Long / (DefaultWidth * h);

        Vector3 size = this.gameObject.transform.localScale;
        size *= w;

        this.gameObject.transform.localScale = size;
    }

    void Start()
    {
    }
}
