/*
 * Registers with its TrackableBehaviour in Start, then sets manager.newTarget to the trackable's
 * name when it is detected or tracked. On any other status it clears newTarget only if newTarget
 * still holds this name, so losing one marker doesn't erase another marker seen since.
 */
using UnityEngine;
using Vuforia;

// On each image target: tells the manager which marker the camera sees.
public class FifoThekTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
	public FifoThekGameStateManager manager;

	private TrackableBehaviour trackable;

	void Start()
	{
		trackable = GetComponent<TrackableBehaviour>();
		trackable.RegisterTrackableEventHandler(this);
	}

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
		if(newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED)
		{
			manager.newTarget = trackable.TrackableName;
		}
		else if(manager.newTarget == trackable.TrackableName)
		{
			manager.newTarget = string.Empty;
		}
	}
}
