/*
 * Runs the catch-the-figure mini-game. On entry it switches tracking to a handheld VR mode, shows
 * only the avatar child named by the current target, and places this object at a random spot
 * around the camera. Each frame, a tap or click that is not over UI and whose ray hits any
 * collider counts as a catch. After MaxCount catches the manager is told the target is complete. A
 * delayed check after entry completes the target anyway if the camera has not rotated, and leaving
 * restores AR tracking and hides all avatars and the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CaptureGameState : GameState
{
	public RectTransform		CapturePanel;
	public Text			msg;
	public GameObject		Avatar;
	/// <summary>
	/// Number of catches needed. count is reset to this on each entry and decremented per catch, so
	/// with the default of 1 the first catch finishes the game.
	/// </summary>
	public int			MaxCount = 1;

	private TargetInformation 	ti;
	private int			count = 0;
	/// <summary>
	/// Base radius in world units; placement picks a distance between 1.0 and 1.5 times this, so
	/// 2.5 to 3.75 with the default.
	/// </summary>
	private float 			initialDistance = 2.5f;

	public EventSystem		eventSystem;
	public Camera			cam;
    /// <summary>
    /// Camera rotation captured on entry; checkCameraRot compares against it three seconds later.
    /// </summary>
    private Quaternion camRotTrackingStart;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
		checkCatch();
	}

	private void checkCatch()
	{
        if (Input.GetMouseButtonDown(0))
        {
			// In Unity, mouse button 0 also fires for a first touch. These two checks skip the
			// catch when the pointer or the first touch is over a UI element, so presses on panel
			// buttons are not counted as catches.
			if (!eventSystem.IsPointerOverGameObject() 
			&& !(Input.touchCount > 0 && IsPointerOverGameObject(Input.GetTouch(0).fingerId)))
            {
				RaycastHit hit = new RaycastHit();
				// Any collider under the pointer counts as a hit; which object was hit is not
				// checked.
				if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
				{
					caughtAvatar();
				}
            }
        }
	}

	/// <summary>
	/// Touch variant of the UI check: it is true only when the finger is over an event-system
	/// object and some object is currently selected.
	/// </summary>
	private bool IsPointerOverGameObject(int fingerId)
	{
		EventSystem es = EventSystem.current;
		if (es.IsPointerOverGameObject(fingerId) && es.currentSelectedGameObject != null) //Checks if there are pointers on an object....
		{
			return true;
		}
		else
			return false;
	}

	private void caughtAvatar()
	{
		count--;
		
		// With MaxCount 3, the first two catches leave count at 2 and 1 (vibrate and relocate),
		// and the third reaches 0 and finishes.
		if (count > 0)
		{
			Handheld.Vibrate();
			
			randomPlaceAvatar();
			updateMessage();
		}
		else
		{
			msg.text = "Glückwunsch, Sie haben die Figur gefangen!";
			((FifoThekGameStateManager)Manager).completeTarget(ti.targetID, true);
		}
	}


	public override void onStateEnter()
	{
		Debug.Log("CaptureGameState: Entering State");
		base.onStateEnter();

        // The rotation is recorded before scheduling the check so that the later comparison
        // measures movement since entry.
        camRotTrackingStart = cam.transform.rotation;
        // Invoke takes the method by its name as a string, so renaming checkCameraRot would make
        // this call silently do nothing.
        Invoke("checkCameraRot", 3f);

        SetDirectionalTracking(true);

        // The manager's currentTarget must already be set when this state is entered, otherwise
        // the dictionary lookup throws.
        ti = ((FifoThekGameStateManager)Manager).getCurrentTargetInformation();

		count = MaxCount;
		updateMessage();

		int i = Avatar.transform.childCount;

		// Walks the children from last to first, enabling only the one whose name equals the
		// target's avatar string and disabling all others.
		while((--i) >= 0)
		{
			if(Avatar.transform.GetChild(i).gameObject.name == ti.avatar)
			{
				Avatar.transform.GetChild(i).gameObject.SetActive(true);			

                AvatarState avatarState = Avatar.transform.GetChild(i).GetComponentInChildren<AvatarState>();
                if(avatarState != null)
                {
                    avatarState.state = AvatarState.AvatarStateType.FLYING;
                }
                else
                {
                    print("Could not switch to Flying");
                }
			}				
			else
				Avatar.transform.GetChild(i).gameObject.SetActive(false);
		}
		
		randomPlaceAvatar();
		CapturePanel.gameObject.SetActive(true);
	}

    private void checkCameraRot()
    {
        // The panel check skips the fallback if the state was left within the three seconds. An
        // angle under 0.01 degrees is taken to mean the device reports no rotation, and the target
        // is then completed without a catch.
        if (CapturePanel.gameObject.activeSelf
                && Quaternion.Angle(camRotTrackingStart, cam.transform.rotation) < 0.01f)
        {
            msg.text = "Ihr Gerät unterstützt dieses Spiel leider nicht! Dafür fangen Sie die Figur sofort.";

            ((FifoThekGameStateManager)Manager).completeTarget(ti.targetID, true);
        }
    }
	
	private void randomPlaceAvatar()
	{
		Vector3 pos = new Vector3(-1 * (cam.transform.forward.x), 0, -1 * (cam.transform.forward.z));
		Vector3 camForward = new Vector3(cam.transform.forward.x, 0, cam.transform.forward.z);
		camForward.Normalize();
		
		// The angle is measured from the camera's flattened forward direction, so 50 to 310
		// degrees keeps the avatar out of the 100-degree wedge straight ahead and the player has
		// to turn.
		int angle = Random.Range(50, 310);
		
		pos = Quaternion.AngleAxis(angle, Vector3.up) * camForward;
		
		// The height is a random world-space value between 1.2 and 2.2, independent of the
		// camera's own height.
		Vector3 camPos = new Vector3(cam.transform.position.x, Random.Range(1.2f, 2.2f), cam.transform.position.z);
		transform.position = camPos + (pos * Random.Range( 1.0f * initialDistance , 1.5f * initialDistance));
		
		RotateToLookAtCamera();
	}
	
	private void RotateToLookAtCamera()
	{
		Vector3 pos = transform.position;
		// Only x and z are used, so the turn toward the camera ignores any height difference
		// between the avatar and the camera.
		Vector3 face = new Vector3(pos.x, 0, pos.z);
		Vector3 camFace = new Vector3(cam.transform.position.x, 0, cam.transform.position.z);
		Vector3 toCam = camFace - face;
		toCam.Normalize();
		transform.rotation *= Quaternion.FromToRotation(transform.forward, toCam);
	}

	private void updateMessage()
	{
		msg.text = "Drehen Sie sich und fangen Sie mich, wenn Sie können!";
	}

	public override void onStateLeave()
	{
		Debug.Log("CaptureGameState: Leaving State");
		base.onStateLeave();

        SetDirectionalTracking(false);

		int i = Avatar.transform.childCount;

		while((--i) >= 0)
		{
			Avatar.transform.GetChild(i).gameObject.SetActive(false);
		}
		
		CapturePanel.gameObject.SetActive(false);
	}

    /// <summary>
    /// VR mode is used while catching, and AR mode is restored by onStateLeave; both go through the
    /// Vuforia mixed-reality singleton.
    /// </summary>
    public void SetDirectionalTracking(bool state)
    {
        if(state)
        {
            Vuforia.MixedRealityController.Instance.SetMode(Vuforia.MixedRealityController.Mode.HANDHELD_VR);
        }
        else
        {
            Vuforia.MixedRealityController.Instance.SetMode(Vuforia.MixedRealityController.Mode.HANDHELD_AR);
        }
    }
}
