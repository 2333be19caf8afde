using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Camera rig that frames every player and top: damps its own position toward their average, damps
/// the child camera's orthographic size, and tilts the child camera with the rig's x.
/// </summary>
public class CameraControl : MonoBehaviour
{
	public float m_DampTime = 0.2f;                 // Approximate time for the camera to refocus.
	public float m_ScreenEdgeBuffer = 4f;           // Space between the top/bottom most target and the screen edge.
	public float m_MinSize = 6.5f;                  // The smallest orthographic size the camera can be.
	public float m_Rotation = .2f;                  // the amount of z-axis rotation when moving the camera
	[HideInInspector] public List<GameObject> actors = new List<GameObject>();       // All the targets the camera needs to encompass.

	private Camera m_Camera;                        // Used for referencing the camera.
	private float m_ZoomSpeed;                      // Reference speed for the smooth damping of the orthographic size.
	private Vector3 m_MoveVelocity;                 // Reference velocity for the smooth damping of the position.
	private Vector3 m_DesiredPosition;              // The position the camera is moving towards.


	private void Awake ()
	{
		// The camera is a child of the rig, so position moves the rig while size and tilt act on
		// the child.
		m_Camera = GetComponentInChildren<Camera> ();
	}


	private void FixedUpdate ()
	{
		// The target list is rebuilt every step, so players added or removed at runtime are picked
		// up without registration.
		FindActors();
		Move ();
		Zoom ();
        Rotate();
    }

    private void Rotate()
    {
        Quaternion newRotation = m_Camera.transform.rotation;
        // Writes the raw y component of the quaternion, not an Euler angle, so the tilt grows with
        // x and is not normalized; keep m_Rotation small.
        newRotation.y = m_DesiredPosition.x * m_Rotation;
        m_Camera.transform.rotation = newRotation;

        Vector3 newPosition = m_Camera.transform.position;
        // Mirrors the desired x onto the child camera; with the rig at x = 5 the child sits at x =
        // -5.
        newPosition.x = m_DesiredPosition.x * -1f;
        m_Camera.transform.position = newPosition;
    }

    private void FindActors()
    {
        actors.Clear();
        GameObject[] foundActors = GameObject.FindGameObjectsWithTag("Player");

        foreach (GameObject actor in foundActors)
        {
            actors.Add(actor);
            // Each player contributes itself and its top, so two players give four targets; a
            // player whose top is not yet spawned adds only itself.
            GameObject top = actor.GetComponent<PlayerMovement>().topObject;
            if (top)
                actors.Add(top);
        }
    }


	private void Move ()
	{
		// Find the average position of the targets.
		FindAveragePosition ();

		// Smoothly transition to that position.
		transform.position = Vector3.SmoothDamp(transform.position, m_DesiredPosition, ref m_MoveVelocity, m_DampTime);
	}


	private void FindAveragePosition ()
	{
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
			averagePos /= numTargets;

		// Keep the same y value.
		averagePos.y = transform.position.y;
        // Halving x keeps the framing nearer the middle of the arena; an average x of 8 asks the
        // rig for x = 4.
        averagePos.x = averagePos.x / 2;
        m_DesiredPosition = averagePos;
	}


	private void Zoom ()
	{
		// Find the required size based on the desired position and smoothly transition to that size.
		float requiredSize = FindRequiredSize();
		// The same damp time drives both zoom and movement so the two settle together.
		m_Camera.orthographicSize = Mathf.SmoothDamp (m_Camera.orthographicSize, requiredSize, ref m_ZoomSpeed, m_DampTime);
	}


	private float FindRequiredSize ()
	{
		// Find the position the camera rig is moving towards in its local space.
		Vector3 desiredLocalPos = transform.InverseTransformPoint (m_DesiredPosition);

		// Start the camera's size calculation at zero.
		float size = 0f;

		// Go through all the targets...
		for (int i = 0; i < actors.Count; i++)
		{
			// ... and if they are not active continue onto the next target.
			if (!actors[i].gameObject.activeSelf)
				continue;

			// Otherwise, find the position of the target in the camera's local space.
			Vector3 targetLocalPos = transform.InverseTransformPoint (actors[i].transform.position);

			// Find the position of the target from the desired position of the camera's local space.
			Vector3 desiredPosToTarget = targetLocalPos - desiredLocalPos;

			// Choose the largest out of the current size and the distance of the target 'up' or 'down' from the camera.
			size = Mathf.Max (size, Mathf.Abs (desiredPosToTarget.y));

            // Choose the largest out of the current size and the calculated size based on the target being to the left or right of the camera.
            size = Mathf.Max(size, Mathf.Abs (desiredPosToTarget.x) / m_Camera.aspect);

        }
		// Add the edge buffer to the size.
		size += m_ScreenEdgeBuffer;

		// Make sure the camera's size isn't below the minimum.
		size = Mathf.Max (size, m_MinSize);

		return size;
	}
	/// <summary>
	/// Snaps position and size with no damping, for use at round start so the view does not sweep
	/// in.
	/// </summary>
	public void SetStartPositionAndSize ()
	{
		// Find the desired position.
		FindAveragePosition ();

		// Set the camera's position to the desired position without damping.
		transform.position = m_DesiredPosition;

		// Find and set the required size of the camera.
		m_Camera.orthographicSize = FindRequiredSize ();
	}
}
