/*
 * Once at start, slides this object sideways so its collider's right edge sits on the main
 * camera's right screen edge.
 */
using UnityEngine;

public class CloseButton : MonoBehaviour
{
    void Start()
    {
        PrepareCloseButton();
    }

    void Update()
    {
    }

    void PrepareCloseButton()
    {
        GameObject closeButton = gameObject;

        float closeButtonWorldXMax = closeButton.collider.bounds.max.x;
        float cameraWorldXMax =
            Camera.mainCamera.ScreenToWorldPoint(
                new Vector3(Camera.mainCamera.GetScreenWidth(), 0, 0)).x;
        // Example: a camera edge at 5 and a button edge at 3 give an offset of 2, which moves the
        // button right.
        float xWorldCoordinateOffset = cameraWorldXMax - closeButtonWorldXMax;

        closeButton.transform.position += new Vector3(xWorldCoordinateOffset, 0, 0);
    }
}
