/*
 * Singleton exposing the GUI camera; GetInstance returns the last GUICamera to wake, or null
 * before any has woken.
 */
using UnityEngine;

public class GUICamera : MonoBehaviour
{

    private static GUICamera instance;

    private Camera ownCamera;
    void Awake()
    {
        instance = this;
        ownCamera = camera;
    }

    void Start()
    {

    }

    public static GUICamera GetInstance()
    {
        return instance;
    }


    void Update()
    {

    }

    public Camera GetCamera()
    {
        return ownCamera;
    }

}
