using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Perspective variant of the rig: it frames targets by pushing the camera back along z instead of
/// changing orthographic size.
/// </summary>
public class CameraDirector : MonoBehaviour
{
	public float m_DampTime = 0.2f;                 // Approximate time for the camera to refocus.
	public float m_ScreenEdgeBuffer = 4f;           // Space between the top/bottom most target and the screen edge.
	public float m_MinSize = 6.5f;                  // The smallest orthographic size the camera can be.
	/// <summary>
	/// Scales required size into camera z distance; size 10 with m_ZoomSpeed 2 puts the camera at z
	/// = -20.
	/// </summary>
	public float m_ZoomSpeed;
    [HideInInspector] public List<GameObject> actors = new List<GameObject>();       // All the targets the camera needs to encompass.

	private Vector3 m_MoveVelocity;                 // Reference velocity for the smooth damping of the position.
	private Vector3 m_DesiredPosition;              // The position the camera is moving towards.
	private Camera m_Camera;                        // Used for referencing the camera.

	private void Awake () {
		m_Camera = GetComponentInChildren<Camera> ();
	}

	private void FixedUpdate () {
        FindActors();
        FindAveragePosition();

        // The rig moves toward the average of all active targets, with y held at the rig's own
        // height.
        transform.position = Vector3.SmoothDamp(transform.position, m_DesiredPosition, ref m_MoveVelocity, m_DampTime);

        float requiredSize = FindRequiredSize();
        Vector3 newPos = m_Camera.transform.position;
        // Only z is set, without damping, so zoom changes are immediate while the rig's move is
        // smoothed.
        newPos.z = requiredSize * -m_ZoomSpeed;

        m_Camera.transform.position = newPos; 
    }

    private void FindActors()
    {
        actors.Clear();
        GameObject[] foundActors = GameObject.FindGameObjectsWithTag("Player");

        foreach (GameObject actor in foundActors)
        {
            actors.Add(actor);
            // Each player and its top are both framed, a top once it is spawned; the list is
            // rebuilt every fixed step.
            GameObject top = actor.GetComponent<PlayerMovement>().topObject;
            if (top)
                actors.Add(top);
        }
    }



    private void FindAveragePosition () {
        Vector3 averagePos = new Vector3();
        int numTargets = 0;

        // Go through all the targets and add their positions together.
        for (int i = 0; i < actors.Count; i++)
        {
            // If the target isn't active, go on to the next one.
            if (!actors[i].gameObject.activeSelf)
                continue;

            // Add to the average and increment the number of targets in the average.
            averagePos += actors[i].transform.position;
            numTargets++;
        }

        // If there are targets divide the sum of the positions by the number of them to find the average.
        if (numTargets > 0)
        {
            averagePos /= numTargets;
        }

        // Keep the same y value.
        averagePos.y = transform.position.y;

        m_DesiredPosition = averagePos;
    }


    private float FindRequiredSize() {
        Vector3 desiredLocalPos = transform.InverseTransformPoint(m_DesiredPosition);

        float size = 0f;

        for (int i = 0; i < actors.Count; i++)
		{
			if (!actors[i].gameObject.activeSelf)
				continue;

			Vector3 targetLocalPos = transform.InverseTransformPoint (actors[i].transform.position);
			Vector3 desiredPosToTarget = targetLocalPos - desiredLocalPos;
			size = Mathf.Max (size, Mathf.Abs (desiredPosToTarget.y));
			// Unlike the orthographic version, x is not divided by aspect, so width and height
			// count alike.
			size = Mathf.Max (size, Mathf.Abs (desiredPosToTarget.x));
		}
        size += m_ScreenEdgeBuffer;
		size = Mathf.Max (size, m_MinSize);

		return size;
	}

}
