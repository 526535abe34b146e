/*
 * Pins this object to the screen's right edge at start, as CloseButton does. Releasing Escape or a
 * touch turns on both landscape autorotations and calls PandaBusLoader.LoadSplash, only the first
 * time.
 */
using UnityEngine;

public class CrossButton : MonoBehaviour
{
    private bool loading = false;

    void Start()
    {
        PrepareCloseButton();
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            this.OnTouch();
        }
    }

    void OnTouch()
    {
        if (!loading)
        {
            LoadMain();
        }
    }

    void LoadMain()
    {
        SetRotationBackOn();

        PandaBusLoader.LoadSplash();

        // Set after the load call, so any later touch or Escape press is ignored.
        loading = true;
    }

    void SetRotationBackOn()
    {
        if (!Screen.autorotateToLandscapeLeft)
            Screen.autorotateToLandscapeLeft = true;

        if (!Screen.autorotateToLandscapeRight)
            Screen.autorotateToLandscapeRight = true;
    }

    void PrepareCloseButton()
    {
        GameObject closeButton = this.gameObject;

        float closeButtonWorldXMax = closeButton.collider.bounds.max.x;
        float cameraWorldXMax =
            Camera.mainCamera.ScreenToWorldPoint(
                new Vector3(Camera.mainCamera.GetScreenWidth(), 0, 0)).x;
        // Positive when the button's right edge lies left of the screen edge, so the button moves
        // right.
        float xWorldCoordinateOffset = cameraWorldXMax - closeButtonWorldXMax;

        closeButton.transform.position += new Vector3(xWorldCoordinateOffset, 0, 0);
    }
}
