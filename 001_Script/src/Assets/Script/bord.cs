/*
 * At startup, places this object at a bottom screen corner, 8 world units in front of the main
 * camera.
 */
using System;
using UnityEngine;

[Serializable]
public partial class bord : MonoBehaviour
{
    public Camera cam;
    public int type;

    public virtual void Start()
    {
        cam = (Camera) GameObject.FindGameObjectWithTag("MainCamera").GetComponent("Camera");
        // Type 1 picks bottom-left, type 2 bottom-right; any other value leaves the position
        // unchanged.
        if (type == 1)
        {
            transform.position = cam.ScreenToWorldPoint(new Vector3(0, 0, 8));
        }
        else if (type == 2)
        {
            transform.position = cam.ScreenToWorldPoint(new Vector3(Screen.width, 0, 8));
        }
    }
}
