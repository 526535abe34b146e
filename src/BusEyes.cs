/*
 * Turns a character's two eyes toward the mouse cursor. EyeballsFollowCursor projects the cursor
 * into the world and aims the forehead transform at it. It then removes a 45-degree yaw dead zone
 * and takes either the forehead's rotation relative to its starting rotation or, past
 * eyesAngleLimit, a clamped rotation. Both orbit centres and all their pupil bones then take that
 * rotation. The starting rotation is captured in Start, and Update is empty, so eyes move only
 * when a caller invokes EyeballsFollowCursor after Start has run.
 */
using UnityEngine;

public class BusEyes : MonoBehaviour {
    
    /// <summary>
    /// Half-width in degrees of the yaw dead zone around the starting heading; yaw inside it is
    /// treated as zero.
    /// </summary>
    const float ANGLE_OFFSET=45;

    [SerializeField]
    private SkinnedMeshRenderer rightPupilla;

    [SerializeField]
    private SkinnedMeshRenderer leftPupilla;

    [SerializeField]
    private Transform forehead;

    [SerializeField]
    private Transform rightOrbitCenter;

    [SerializeField]
    private Transform leftOrbitCenter;

    /// <summary>
    /// In degrees; compared with the forehead's angle from the world identity rotation, and also
    /// used as the size of the clamped rotation.
    /// </summary>
    [SerializeField]
    private float eyesAngleLimit;

    private float zOffset;

    /// <summary>
    /// Forehead rotation at Start; eye rotations are measured from it and, when clamped, added to
    /// it.
    /// </summary>
    private Quaternion iniForeheadRotation;

	// Use this for initialization
	void Start () {

        iniForeheadRotation = forehead.rotation;
	
	}
	
	// Update is called once per frame
	void Update () {	
	}

    public void EyeballsFollowCursor()
    {

        // Target depth is 80% of the camera-to-forehead distance, so a distance of 10 units gives
        // 8, placing the target plane between camera and head.
        zOffset = Vector3.Distance(Camera.mainCamera.transform.position, forehead.position)*0.8f;
        
        Vector3 target= Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,zOffset));



        Vector3 lookAtRotation =CalculateEyeRotation(target);

        MoveRightEye(lookAtRotation);
        MoveLeftEye(lookAtRotation);
   }

    private Vector3 CalculateEyeRotation(Vector3 target)
    {
        forehead.rotation=forehead.rotation;//Fixing a reset rotation bug. Don't know why.
        // Rotates the forehead transform itself; the steps below read and adjust that rotation
        // rather than a separate value.
        forehead.LookAt(target);

        ReduceAngleOffsetToRotation(ref forehead);
        Vector3 lookAtRotation;
        // Past the limit the rotation is rebuilt from the look direction; otherwise it is the
        // Euler difference from the starting rotation.
        if (AssertEyesAngleGreaterThanLimit(forehead.rotation))
        {
            lookAtRotation =PreventRotationExcess(forehead.forward);
        }
        else
        {
            lookAtRotation=forehead.eulerAngles-iniForeheadRotation.eulerAngles;
        }

        return lookAtRotation;
    }

	private Vector3 PreventRotationExcess(Vector3 lookAtDirection)
	{
		Vector3 iniVector = Vector3.forward;
		Matrix4x4 matrix;
		matrix = new Matrix4x4();
		matrix.SetTRS(Vector3.zero, iniForeheadRotation, Vector3.one);
		matrix.MultiplyPoint3x4(iniVector);
		// Looking right, (1,0,0) crossed with (0,0,1) is (0,-1,0), so the result is the starting
		// angles plus (0, eyesAngleLimit, 0). Looking straight along world forward gives a zero
		// vector and just the starting angles.
		Vector3 tangentialProyectionDirection = Vector3.Cross(lookAtDirection,iniVector).normalized;

		Vector3 result = (tangentialProyectionDirection * -eyesAngleLimit) + iniForeheadRotation.eulerAngles;

		return result;


	}

    private void ReduceAngleOffsetToRotation(ref Transform forehead)
    {   
        // The shortest signed difference, so turning across zero gives a small one; for example
        // 350 against 10 is -20, not 340.
        float foreheadAngleSub= Mathf.DeltaAngle(iniForeheadRotation.eulerAngles.y,forehead.rotation.eulerAngles.y);
        
        if(Mathf.Abs(foreheadAngleSub) <= ANGLE_OFFSET)//If the difference is inferior to angle offset, then the rotation is 0
        {
            forehead.eulerAngles=new Vector3(forehead.rotation.eulerAngles.x,0.0f,forehead.rotation.eulerAngles.z);
        }
        else
        {   
            // Keeps only the part beyond the dead zone, with its sign: 60 gives 15, -60 gives -15,
            // written as the absolute yaw.
            float foreheadAngle=Mathf.Sign(foreheadAngleSub)*(Mathf.Abs(foreheadAngleSub)-ANGLE_OFFSET);
            forehead.eulerAngles=new Vector3(forehead.rotation.eulerAngles.x,foreheadAngle,forehead.rotation.eulerAngles.z);
        }
    }
    
    private bool AssertEyesAngleGreaterThanLimit(Quaternion lookAtRotation)
    {
        // Degrees from 0 to 180 against the world identity, not the starting rotation; an angle
        // equal to the limit counts as over it.
        float ang=Quaternion.Angle(Quaternion.identity,lookAtRotation);

        if (ang < eyesAngleLimit)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    private void MoveRightEye(Vector3 rotation)
    {
        // The orbit is turned first, because each pupil bone is then placed 0.16 units out along
        // the orbit's new forward axis.
        rightOrbitCenter.eulerAngles=rotation;
        for (int i = 0; i < rightPupilla.bones.Length; i++)
        {
            rightPupilla.bones[i].position=rightOrbitCenter.position+rightOrbitCenter.forward*0.16f;
            rightPupilla.bones[i].eulerAngles=rotation;
        }
    }

    private void MoveLeftEye(Vector3 rotation)
    {
        leftOrbitCenter.eulerAngles=rotation;
        for (int i = 0; i < leftPupilla.bones.Length; i++)
        {
            leftPupilla.bones[i].position=leftOrbitCenter.position+leftOrbitCenter.forward*0.16f;
            leftPupilla.bones[i].eulerAngles=rotation;
            // Unlike the right eye, each left pupil bone is then flipped to face opposite the
            // orbit direction.
            leftPupilla.bones[i].forward*=-1;


        }   
    }
}
