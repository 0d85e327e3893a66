/*
 * Moves the camera object each frame according to a follow style. It can ease toward a target,
 * snap onto it, shift only when the target crosses a viewport margin, stay still while clamping
 * the target inside that margin, or frame two players by their midpoint with distance-based zoom.
 * Margins are viewport fractions; ViewportBoundsInWorldCoords turns them into world edges for
 * clamping and for random points. Update reads target.position every frame, so a target must be
 * set through ChangeTarget before Update runs. lastPos is recorded at the end of Update so that
 * Threshold can use the target's movement since the last frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraFollow : MonoBehaviour
{
	/// <summary>
	/// Margins as fractions of the viewport, measured inward from each edge.
	/// ViewportBoundsInWorldCoords reuses this class to hold world-space edges instead, with top
	/// and bottom as y values and right and left as x values.
	/// </summary>
	[System.Serializable]
	public class ViewportBounds
	{
		public float top;
		public float right;
		public float bottom;
		public float left;

		public ViewportBounds(float top, float right, float bottom, float left)
		{
			this.top = top;
			this.right = right;
			this.bottom = bottom;
			this.left = left;
		}

		public override string ToString()
		{
			return string.Format("Top: {0}\nRight: {1}\nBottom: {2}\nLeft: {3}", top, right, bottom, left);
		}
	}

	/// <summary>
	/// Selects the branch Update runs. Only Threshold, Immobile and Multiplayer have a margin in
	/// Bounds; for the other styles Bounds returns null.
	/// </summary>
	public enum FollowStyle
	{
		Lazy,
		Lock,
		Threshold,
		Immobile,
		Multiplayer
	}


	public FollowStyle followStyle;

	[Tooltip("How quickly the camera follows the target when set to a lazy follow.")]
	public float followSpeed;

	[Tooltip("How far away the Player and Buddy need to be for the camera to start zooming out to accomodate them.")]
	public ViewportBounds thresholdBounds;

	[Tooltip("How far away the Player and Buddy need to be for the camera to start zooming out to accomodate them.")]
	public ViewportBounds immobileBounds;

	[Tooltip("How far away the Player and Buddy need to be for the camera to start zooming out to accomodate them.")]
	public ViewportBounds multiplayerBounds;

	private Transform target;
	private Actor targetAsActor;
	private Vector3 lastPos = Vector3.zero;

	public Transform Target
	{
		get { return target; }
	}

	/// <summary>
	/// These checks read Bounds, so they only work under the three styles that have margins. With
	/// right set to 0.2, the target counts as outside once its viewport x passes 0.8.
	/// </summary>
	public bool TargetOutOfBounds
	{
		get { return TargetOutOfHorizontalBounds || TargetOutOfVerticalBounds; }
	}

	public bool TargetOutOfHorizontalBounds
	{
		get
		{
			Vector3 viewPos = Camera.main.WorldToViewportPoint(target.position);
			return viewPos.x > (1 - Bounds.right) || viewPos.x < Bounds.left;
		}
	}

	public bool TargetOutOfVerticalBounds
	{
		get
		{
			Vector3 viewPos = Camera.main.WorldToViewportPoint(target.position);
			return viewPos.y > (1 - Bounds.top) || viewPos.y < Bounds.bottom;			
		}
	}

	public ViewportBounds Bounds
	{
		get
		{
			if (followStyle == CameraFollow.FollowStyle.Threshold)
			{
				return thresholdBounds;
			}

			if (followStyle == CameraFollow.FollowStyle.Immobile)
			{
				return immobileBounds;
			}

			if (followStyle == CameraFollow.FollowStyle.Multiplayer)
			{
				return multiplayerBounds;
			}

			return null;
		}
	}

	/// <summary>
	/// Maps the top-right and bottom-left corners of the margin rectangle through the main camera.
	/// It is recomputed on every access, so it follows camera movement and zoom.
	/// </summary>
	public ViewportBounds ViewportBoundsInWorldCoords
	{
		get
		{
			Vector2 topRight = Camera.main.ViewportToWorldPoint(new Vector2(1 - Bounds.right, 1 - Bounds.top));
			Vector2 bottomLeft = Camera.main.ViewportToWorldPoint(new Vector2(Bounds.left, Bounds.bottom));
			
			return new ViewportBounds(topRight.y, topRight.x, bottomLeft.y, bottomLeft.x);
		}
	}

	public Camera Camera { get; private set; }

	/// <summary>
	/// target is not serialized, so it is normally null here and targetAsActor stays null until
	/// ChangeTarget is called.
	/// </summary>
	private void Awake()
	{
		targetAsActor = target == null ? null : target.gameObject.GetComponent<Actor>();
		Camera = GetComponent<Camera>();
	}
	
	private void Update ()
	{
		switch (this.followStyle)
		{
			// followSpeed times the frame time is the interpolation factor, which SmoothStep
			// clamps to 0..1, so a higher speed closes more of the gap each frame; z is pinned at
			// -10.
			case FollowStyle.Lazy:
				// Smoothly move the camera toward the target's position.
				transform.position = new Vector3(
					Mathf.SmoothStep(transform.position.x, target.position.x, followSpeed * Time.deltaTime), 
					Mathf.SmoothStep(transform.position.y, target.position.y, followSpeed * Time.deltaTime), 
					-10);
				break;
			case FollowStyle.Lock:
				transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
				break;
			// The camera copies the target's movement since last frame, but only on an axis where
			// the target is past the margin. Inside the margin the target moves freely; at the
			// edge it drags the camera along.
			case FollowStyle.Threshold:
				Vector3 delta = target.position - this.lastPos;
				transform.Translate(this.TargetOutOfHorizontalBounds ? delta.x : 0, this.TargetOutOfVerticalBounds ? delta.y : 0, 0);
				break;
			// The camera never moves here; the target is clamped inside the margin instead.
			case FollowStyle.Immobile:
				KeepInBounds(target);

				break;
			case FollowStyle.Multiplayer:
				// this is in world coords
				float minZoomDistance = 5f;
				float maxZoomDistance = 7.5f;
				float minZoomAmt = 1.5f;
				float maxZoomAmt = 2.2f;

				// If there's a buddy, update the camera position 
				if (Manager.Game.Buddy != null)
				{
					Player p = Manager.Game.Player;
					Player b = Manager.Game.Buddy;

					// Calculations for zooming
					float distance = Vector3.Distance(p.transform.position, b.transform.position);

					// Zoom grows linearly from 1.5 at distance 5 to 2.2 at distance 7.5. The slope
					// is 0.7/2.5 = 0.28 and the intercept is 1.5 - 0.28*5 = 0.1, so a distance of
					// 6 gives 1.78. Beyond 7.5 the zoom is capped at 2.2, and below 5 it stays at
					// 1.5.
					if (distance >= minZoomDistance)
					{
						float slope = (maxZoomAmt - minZoomAmt) / (maxZoomDistance - minZoomDistance);

						float yIntercept = minZoomAmt - slope * minZoomDistance;

						float newZoomAmt = slope * distance + yIntercept;
						
						Camera.orthographicSize = newZoomAmt;

						if (Camera.orthographicSize > maxZoomAmt)
						{
							Camera.orthographicSize = maxZoomAmt;
						}
					}
					else
					{
						Camera.orthographicSize = minZoomAmt;
					}

					// Calculations for position
					// X value
					float midpoint = p.transform.position.x - b.transform.position.x;
					
					// Subtracting half of (p - b) from p gives the average of the two x values:
					// with p at 4 and b at 0, the camera x becomes 4 - 2 = 2. The y value uses the
					// same steps.
					midpoint /= 2;

					midpoint = p.transform.position.x - midpoint;

					// Y value
					float midpointY = p.transform.position.y - b.transform.position.y;
					
					midpointY /= 2;

					midpointY = p.transform.position.y - midpointY;

					// Translate the camera to be directly between the Player and Buddy
					transform.position = new Vector3(midpoint, midpointY, transform.position.z);
					
					// Clamping runs after the camera has moved, so each player is kept inside the
					// margin of the new view.
					KeepInBounds(Manager.Game.Player.transform);
					KeepInBounds(Manager.Game.Buddy.transform);
				}
				// If there's no buddy, make the threshold camera follow the player.
				else 
				{
					// Switching to Threshold means this branch stops running on later frames until
					// the style is set back to Multiplayer. The camera snaps onto the player and
					// zoom resets.
					ChangeTarget(Manager.Game.Player.transform, CameraFollow.FollowStyle.Threshold);
					transform.position = new Vector3(Manager.Game.Player.transform.position.x, Manager.Game.Player.transform.position.y, transform.position.z);
					Camera.orthographicSize = minZoomAmt;
				}

				break;
			default:
			   break;
		}

		// Stored after the switch so that next frame the Threshold branch gets this frame's
		// movement as its delta.
		lastPos = target.position;
	}

	/// <summary>
	/// Caches the target's Actor component, which is null when the object has none.
	/// </summary>
	public void ChangeTarget(Transform newTarget)
	{
		this.target = newTarget;
		this.targetAsActor = this.target.gameObject.GetComponent<Actor>();
	}

	/// <summary>
	/// Also switches the follow style in the same step, which the Multiplayer branch uses when
	/// there is no buddy.
	/// </summary>
	public void ChangeTarget(Transform newTarget, FollowStyle newFollowStyle)
	{
		this.target = newTarget;
		this.followStyle = newFollowStyle;
		this.targetAsActor = this.target.gameObject.GetComponent<Actor>();
	}

	/// <summary>
	/// Picks a world point inside the margin rectangle, using its left-to-right and bottom-to-top
	/// spans as the x and y ranges.
	/// </summary>
	public Vector2 GetRandomPositionWithinViewport()
	{
		Vector2 horizontalRange = new Vector2(this.ViewportBoundsInWorldCoords.left, this.ViewportBoundsInWorldCoords.right);
		Vector2 verticalRange = new Vector2(this.ViewportBoundsInWorldCoords.bottom, this.ViewportBoundsInWorldCoords.top);
		
		return new Vector2(Manager.RandomFloatFromRange(horizontalRange), Manager.RandomFloatFromRange(verticalRange));
	}

	/// <summary>
	/// Same tests as the Target properties, but for any world position.
	/// </summary>
	public bool IsOutOfHorizontalBounds(Vector3 position)
	{
		Vector3 viewPos = Camera.main.WorldToViewportPoint(position);
		return viewPos.x > (1 - Bounds.right) || viewPos.x < Bounds.left;
	}

	public bool IsOutOfVerticalBounds(Vector3 position)
	{
		Vector3 viewPos = Camera.main.WorldToViewportPoint(position);
		return viewPos.y > (1 - Bounds.top) || viewPos.y < Bounds.bottom;
	}

	/// <summary>
	/// The outside test is done in viewport space, but the clamp moves the object to the
	/// world-space margin edge. Zeroing the velocity on the clamped axis keeps an Actor's rigidbody
	/// from carrying it straight back past the edge; objects without an Actor are only
	/// repositioned.
	/// </summary>
	public void KeepInBounds(Transform t)
	{
		Actor a = t.GetComponent<Actor>();

		if (IsOutOfHorizontalBounds(t.position))
		{
			if (t.position.x > ViewportBoundsInWorldCoords.right)
			{
				t.position = new Vector3(ViewportBoundsInWorldCoords.right, t.position.y, t.position.z);
			}
			else if (t.position.x < ViewportBoundsInWorldCoords.left)
			{
				t.position = new Vector3(ViewportBoundsInWorldCoords.left, t.position.y, t.position.z);
			}

			
			if (a != null)
			{
				a.Rbody.velocity = new Vector2(0, a.Rbody.velocity.y);
			}
		}

		if (IsOutOfVerticalBounds(t.position))
		{
			if (t.position.y > ViewportBoundsInWorldCoords.top)
			{
				t.position = new Vector3(t.position.x, ViewportBoundsInWorldCoords.top, t.position.z);

			}
			else if (t.position.y < ViewportBoundsInWorldCoords.bottom)
			{
				t.position = new Vector3(t.position.x, ViewportBoundsInWorldCoords.bottom, t.position.z);

			}

			
			if (a != null)
			{
				a.Rbody.velocity = new Vector2(a.Rbody.velocity.x, 0);
			}
		}
	}
}
