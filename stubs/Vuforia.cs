// Stand-in for the Vuforia AR library, not the library itself: no camera, the host says which marker it
// finds or loses (TrackableBehaviour.SetStatus), and the mode switch is only kept.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	public class TrackableBehaviour : MonoBehaviour
	{
		public enum Status { NOT_FOUND, DETECTED, TRACKED }

		public string TrackableName;
		public Status status = Status.NOT_FOUND;
		List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

		public void RegisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Add(handler);

		// host: the camera found (TRACKED) or lost (NOT_FOUND) this marker
		public void SetStatus(Status newStatus)
		{
			Status previousStatus = status;
			status = newStatus;
			foreach (ITrackableEventHandler handler in handlers)
				handler.OnTrackableStateChanged(previousStatus, newStatus);
		}
	}

	public class StateManager
	{
		public IEnumerable<TrackableBehaviour> GetActiveTrackableBehaviours() =>
			Host.objects.SelectMany(o => o.components.OfType<TrackableBehaviour>()).Where(t => t.status != TrackableBehaviour.Status.NOT_FOUND).ToList();
	}

	public class TrackerManager
	{
		public static TrackerManager Instance = new TrackerManager();
		public StateManager GetStateManager() => new StateManager();
	}

	public class MixedRealityController
	{
		public enum Mode { HANDHELD_AR, HANDHELD_VR }

		public static MixedRealityController Instance = new MixedRealityController();
		public Mode mode { get; private set; }

		public void SetMode(Mode newMode)
		{
			mode = newMode;
			Debug.Log("Vuforia: " + newMode);
		}
	}
}
