/*
 * On start, shifts the object along x so that its distance from where the chosen screen edge would
 * fall at the normal aspect ratio becomes its distance from the actual screen edge; y and z stay
 * as they are.
 */
using UnityEngine;

public class OrthoScreenAlign : MonoBehaviour
{
    public Camera cameraToAlignTo;

    [SerializeField]
    private AlignSide align;

    public float normalScreenWidth = 1024.0f;
    public float normalScreenHeight = 768.0f;

    /// <summary>
    /// Marks the reference edge with a sphere, to check the alignment by eye; off in play.
    /// </summary>
    public bool showReferenceEdge;

    public enum AlignSide
    {
        Left,
        Right
    }

    void Start()
    {
        bool alignLeft = align == AlignSide.Left;
        float trueHalfWidth = Screen.width / 2f;
        float halfWidth = (float)Screen.width / 2;

        float normalAspect = normalScreenHeight / normalScreenWidth;
        float curAspect = (float)Screen.height / (float)Screen.width;
        // The reference edge is the edge of a normal-aspect frame of the same height: 1024 by 768
        // on a 1136 by 640 screen gives mod near 0.75 and a left reference edge near x 141 pixels.
        float mod = curAspect / normalAspect;
        float modHalfWidth = trueHalfWidth * mod;

        Vector3 referenceEdge = new Vector3(alignLeft ? halfWidth - modHalfWidth : halfWidth + modHalfWidth, 0, 0);
        Vector3 initialPoint = cameraToAlignTo.ScreenToWorldPoint(referenceEdge);

        float fromInitX = this.transform.position.x - initialPoint.x;

        Vector3 screenEdge = new Vector3(alignLeft ? halfWidth - trueHalfWidth : halfWidth + trueHalfWidth, 0, 0);

        Vector3 modScreenPoint = cameraToAlignTo.ScreenToWorldPoint(screenEdge);
        var fromScreenPosition = this.transform.position;
        fromScreenPosition.x = modScreenPoint.x + fromInitX;
        this.transform.position = fromScreenPosition;

        if (showReferenceEdge)
        {
            GameObject ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            ball.transform.position = initialPoint;
        }
    }

    void Update()
    {
    }


}
