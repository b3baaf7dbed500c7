using UnityEngine;

// Draggable UI element that can snap to given points
// A limit box is required as a parent of this object
// Each time the user sets his finger on it, he becomes dragging it
// Once he's done, the content will be snapped to the closest snap point

// Snap point will be spread following this rule
// Lets say our limit box is 6x6
// If we need 4x4 positions, each one will be 2x2 from left to right
// The game will place one snap point at the very left (0), one at the very right (2) and 2 evenly spaced between them (0.66666 and 1.33333)
// We will use this logic to (0,0), (0,2), (0,4), (2,0), (2,2), (2,4)

// Result
//xxxo
//oooo
//oooo
//oooo

// It doesn't mind only resizing the content, and the dimension of the clickable area will translate the mouse position
public class DragSlide : MonoBehaviour
{
	public bool m_noVelocity;
	
	protected Vector2 m_position = Vector2.zero;
	protected Vector2 m_previousPosition = Vector2.zero;
	protected Vector2 m_smoothVelocity = Vector2.zero;
	
	protected Vector2 m_snapVelocity = Vector2.zero;
	
	protected Vector2 m_dragVelocity = Vector2.zero;
	protected Vector2 m_reduceDragVelocity = Vector2.zero;
	public float m_maxVelocity = 5.0f;
	public Alarm m_dragPauseAlarm = new Alarm();
	
	protected bool m_touching;
	protected bool m_justStopedTouching;
	protected Vector2[] m_snapPositions;
	protected Vector2 m_snapAdvance = Vector2.zero;
	
	protected float m_xHalfSpacing;
	protected float m_yHalfSpacing;
	
	protected bool m_snapping;
	protected Vector2 m_snapTarget;
	public Vector2 m_dimension;
	public Vector2 m_contentSize;
	public Vector2 m_halfLimits;
	public int m_snapCountX;
	public int m_snapCountY;
	
	public bool m_onlyX;
	public bool m_onlyY;
	
	protected Vector3 m_target = Vector3.zero;
	protected Vector3 m_origin = Vector3.zero;
	protected Alarm m_transitionAlarm = new Alarm();
	protected bool m_transition = false;
	
	public GameObject m_content;
	public Position m_snapIndexes;
	
	public AnimationCurve m_transitionCurve = new AnimationCurve();
	
	public Vector2 m_clickDimension;
	
	protected Transform m_contentTransform;
	protected Transform m_dragSlideTransform;
	
	protected ApplicationManager	m_app;
	
	public bool m_noInput = false;
	public bool m_hasJustSnapped = false;
	
	// All the dimension set in a Vector2 format
	public void initialize(Vector2 dimension, Vector2 contentSize, Vector2 clickDimension, Vector2 snapAdvance, int snapCountX = 0, int snapCountY = 0)
	{
		m_app = ApplicationManager.get();
		
		m_contentTransform = m_content.transform;
		m_dragSlideTransform = transform;
		m_dimension = dimension;
		m_contentSize = contentSize;
		// Half the travel left once the viewport is inside the content; the content may slide from
		// -m_halfLimits to +m_halfLimits on each axis. With content 10x6 and dimension 6x6 this
		// gives (2,0), so only x can move.
		m_halfLimits = contentSize * 0.5f - m_dimension * 0.5f;
		m_clickDimension = clickDimension;
		
		// Snapping is on only when a count was given; passing 0 for both leaves free sliding with
		// momentum, though the snap grid is still built.
		if (snapCountX != 0 || snapCountY != 0)
			m_snapping = true;
		
		// At least two points per axis, so the spacing below never divides by zero and both edges
		// are always snap points.
		if (snapCountX < 2)
			snapCountX = 2;
		
		if (snapCountY < 2)
			snapCountY = 2;
		
		m_snapCountX = snapCountX;
		m_snapCountY = snapCountY;
		
		m_snapPositions = new Vector2[m_snapCountX * m_snapCountY];
		
		// Points run edge to edge: with m_halfLimits.x = 2 and 3 points, the spacing is 4 / 2 = 2,
		// giving -2, 0 and 2.
		float xSpacing = (m_halfLimits.x * 2) / (m_snapCountX - 1);
		float ySpacing = (m_halfLimits.y * 2) / (m_snapCountY - 1);
		
		// Half the spacing is kept; it scales m_snapAdvance when a release throws the snap forward.
		m_xHalfSpacing = xSpacing * 0.5f;
		m_yHalfSpacing = ySpacing * 0.5f;
		
		float y = -m_halfLimits.y;
		for (int i = 0; i < m_snapCountY; ++i)
		{
			float x = -m_halfLimits.x;
			for (int j = 0; j < m_snapCountX; ++j)
			{
				// Row-major layout: index = row * m_snapCountX + column, with row 0 at the bottom
				// (-m_halfLimits.y).
				m_snapPositions[i * m_snapCountX + j] = new Vector2(x, y);
				x += xSpacing;
			}
			
			y += ySpacing;
		}
		
		// The start is the last point of the bottom row, where the content is put.
		m_snapTarget = m_snapPositions[m_snapCountX - 1];
		
		m_snapIndexes.set(m_snapCountX - 1, 0);
		m_contentTransform.localPosition = new Vector3(m_halfLimits.x, -m_halfLimits.y);
		
		m_snapAdvance = snapAdvance;
		
		m_hasJustSnapped = false;
	}

	private void Update ()
	{
		// Step our alarms
		m_dragPauseAlarm.step();
		
		if (m_transition)
		{
			m_transitionAlarm.step();
			
			// Our percentage is the t in lerp, and we will read our own curve to apply it
			// The curve is the x axis of inverse lerp
			m_contentTransform.localPosition = Vector3.Lerp(m_origin, m_target, m_transitionCurve.Evaluate(m_transitionAlarm.getPercentage()));

			if (m_transitionAlarm.isFinished())
			{
				m_transition = false;
			}
		}
		else
		{
			// If our alarm is set make sure it's finished
			bool pauseFinished = true;
			
			// An inactive pause alarm never blocks input; an active one blocks it until it
			// finishes.
			if (m_dragPauseAlarm.m_isActive)
				pauseFinished = m_dragPauseAlarm.isFinished();
			
			if (pauseFinished && !m_noInput)
			{
				Vector2 lockMask = new Vector2(1.0f, 1.0f);
				
				if (m_onlyX)
					lockMask = new Vector2(1.0f, 0.0f);
				
				if (m_onlyY)
					lockMask = new Vector2(0.0f, 1.0f);
				
				int touchCount = InputManager.getTouchCount();
				
				bool	wasTouched = false;
				
				// Only the first touch inside the clickable area is handled each frame.
				for (int i = 0; i < touchCount && !wasTouched; ++i)
				{
					InputManager.Touch touch = InputManager.getTouch(i);
					
					Bounds clickableArea = new Bounds(m_dragSlideTransform.position, m_clickDimension);
					Vector3 worldPosition = m_app.getCamera().ScreenToWorldPoint(touch.position);
					
					// Z is zeroed so the test against the clickable box, which sits at the
					// object's depth, compares only x and y.
					worldPosition.z = 0;
					
					if (clickableArea.Contains(worldPosition))
					{
						switch (touch.phase)
						{
						case TouchPhase.Began:
							m_position = Vector2.Scale(touch.position, lockMask);
							m_previousPosition = m_position;
							m_dragVelocity = Vector2.zero;
							m_smoothVelocity = Vector2.zero;
							m_reduceDragVelocity = Vector2.zero;
							m_touching = true;
							
							wasTouched = true;
							
							m_hasJustSnapped = false;
							break;
						
						case TouchPhase.Moved:
						case TouchPhase.Stationary:
							// The finger position is smoothed before the frame delta is taken, so
							// the velocity jitters less. The delta is in pixels and is turned into
							// world units by ms_pixelsToMeters.
							m_position = Vector2.SmoothDamp(m_position, Vector2.Scale(touch.position, lockMask), ref m_smoothVelocity, 0.05f);
							Vector2 tempVelocity = m_position - m_previousPosition;
							
							m_dragVelocity = tempVelocity * ApplicationManager.ms_pixelsToMeters;
							
							m_touching = true;
							
							wasTouched = true;
							break;
						
						case TouchPhase.Ended:
						case TouchPhase.Canceled:
						default:
							// On release the throw speed is capped at m_maxVelocity, which keeps
							// momentum within limits.
							if (m_dragVelocity.magnitude > m_maxVelocity)
							{
								m_dragVelocity = m_dragVelocity.normalized * m_maxVelocity;
							}
							
							m_touching = false;
							
							m_justStopedTouching = true;
							
							wasTouched = true;
							
							break;
						}
					}
				}
				
				// With no touch inside the area the release flag is cleared, so a release counts
				// only on the frame it is seen.
				if (!wasTouched)
				{
					if (m_dragVelocity.magnitude > m_maxVelocity)
					{
						m_dragVelocity = m_dragVelocity.normalized * m_maxVelocity;
					}
					
					m_touching = false;
					m_justStopedTouching = false;
				}
			}
			else
			{
				m_touching = false;
			}
			
			// The velocity moves the world position and is added every frame, whether a finger is
			// down or the content is coasting.
			m_contentTransform.position += new Vector3(m_dragVelocity.x, m_dragVelocity.y);
			
			// If we no velocity we want to completely set our velocity to zero
			if (m_noVelocity)
				m_dragVelocity.Set(0.0f, 0.0f);
			
			Vector3 tempVec = m_contentTransform.localPosition;
			
			if (!m_touching && m_snapping)
			{
				if (m_justStopedTouching)
				{
					// The release direction pushes the lookup point ahead: with half-spacing 1 and
					// m_snapAdvance (2,0), a rightward flick looks 2 units further right.
					Vector2 advancement = new Vector2(m_xHalfSpacing * m_snapAdvance.x, m_yHalfSpacing * m_snapAdvance.y);
					Vector2 targetAdvancement = Vector2.Scale(m_dragVelocity.normalized, advancement);
					
					m_snapTarget = m_snapPositions[0];
					// The nearest point wins, however far the lookup point went past an edge.
					float minDistance = float.MaxValue;
					Position storedIndexes = m_snapIndexes;
					
					for (int i = 0; i < m_snapCountY; ++i)
					{
						for (int j = 0; j < m_snapCountX; ++j)
						{
							float tempDist = ((Vector2)tempVec + targetAdvancement - m_snapPositions[i * m_snapCountX + j]).sqrMagnitude;
							if (tempDist < minDistance)
							{
								m_snapTarget = m_snapPositions[i * m_snapCountX + j];
								minDistance = tempDist;
								
								m_snapIndexes.set(j, i);
							}
						}
					}
					
					// The flag is raised only when the chosen cell differs from the stored one; it
					// stays raised until the next touch begins.
					if (m_snapIndexes.x != storedIndexes.x || m_snapIndexes.y != storedIndexes.y)
						m_hasJustSnapped = true;
					
					m_justStopedTouching = false;
				}
				
				// Momentum is dropped while snapping so the SmoothDamp alone drives the content
				// toward the target.
				m_dragVelocity = Vector2.zero;
				m_reduceDragVelocity = Vector2.zero;
				tempVec = Vector2.SmoothDamp(tempVec, m_snapTarget, ref m_snapVelocity, 0.25f);
			}
			
			if (!m_touching && !m_snapping)
			{
				float maxTimeX = 0.5f;
				float maxTimeY = 0.5f;
				
				float distanceTreshold = 5.0f;
				
				// Near an edge the damping time shrinks in proportion, so momentum dies faster:
				// 2.5 units from an edge gives 2.5 / 5 * 0.5 = 0.25 s.
				if (Mathf.Abs(-m_halfLimits.x - tempVec.x) < distanceTreshold)
					maxTimeX = Mathf.Abs(-m_halfLimits.x - tempVec.x) / distanceTreshold * maxTimeX;
				
				if (Mathf.Abs(m_halfLimits.x - tempVec.x) < distanceTreshold)
					maxTimeX = Mathf.Abs(m_halfLimits.x - tempVec.x) / distanceTreshold * maxTimeX;
				
				if (Mathf.Abs(tempVec.y - -m_halfLimits.y) < distanceTreshold)
					maxTimeY = Mathf.Abs(tempVec.y - -m_halfLimits.y) / distanceTreshold * maxTimeY;
				
				if (Mathf.Abs(m_halfLimits.y - tempVec.y) < distanceTreshold)
					maxTimeY = Mathf.Abs(m_halfLimits.y - tempVec.y) / distanceTreshold * maxTimeY;
				
				m_dragVelocity.x = Mathf.SmoothDamp(m_dragVelocity.x, 0.0f, ref m_reduceDragVelocity.x, maxTimeX);
				m_dragVelocity.y = Mathf.SmoothDamp(m_dragVelocity.y, 0.0f, ref m_reduceDragVelocity.y, maxTimeY);
			}
			
			tempVec = clampPosition(tempVec);
			
			// Clamping also zeroes the velocity on any axis that hit a limit, which stops momentum
			// at the edges.
			m_contentTransform.localPosition = tempVec;
			
			// The position becomes the next frame's reference, so the velocity is a per-frame
			// delta.
			m_previousPosition = m_position;
		}
	}
	
	/// <summary>
	/// Keeps a position within ±m_halfLimits and zeroes momentum on any axis it had to clamp.
	/// </summary>
	public Vector3 clampPosition(Vector3 position)
	{
		Vector3 clampedPosition = position;
		
		if (clampedPosition.x > m_halfLimits.x)
		{
			clampedPosition.x = m_halfLimits.x;
			m_dragVelocity.x = 0.0f;
			m_reduceDragVelocity.x = 0.0f;
		}
		
		if (clampedPosition.x < -m_halfLimits.x)
		{
			clampedPosition.x = -m_halfLimits.x;
			m_dragVelocity.x = 0.0f;
			m_reduceDragVelocity.x = 0.0f;
		}
		
		if (clampedPosition.y > m_halfLimits.y)
		{
			clampedPosition.y = m_halfLimits.y;
			m_dragVelocity.y = 0.0f;
			m_reduceDragVelocity.y = 0.0f;
		}
		
		if (clampedPosition.y < -m_halfLimits.y)
		{
			clampedPosition.y = -m_halfLimits.y;
			m_dragVelocity.y = 0.0f;
			m_reduceDragVelocity.y = 0.0f;
		}
		
		return clampedPosition;
	}
	
	/// <summary>
	/// The x index is mirrored on the way out: with 4 columns, stored index 3 is reported as 0.
	/// </summary>
	public Position getSnapIndexes()
	{
		Position position = m_snapIndexes;
		position.x = m_snapCountX - 1 - position.x;
		return position;
	}
	
	/// <summary>
	/// Indexes out of range are ignored. Only the target changes; the content moves there on later
	/// frames, and only while snapping.
	/// </summary>
	public void setSnapIndexes(int x, int y)
	{
		if (x >= 0 && x < m_snapCountX && y >= 0 && y < m_snapCountY)
		{
			m_snapTarget = m_snapPositions[y * m_snapCountX + x];
			m_snapIndexes.set(x,y);
		}
	}
	
	/// <summary>
	/// The step applies to the stored x index, which runs opposite to the one getSnapIndexes
	/// returns.
	/// </summary>
	public void incrementSnapIndexes(int x, int y)
	{
		int tempX = m_snapIndexes.x + x;
		int tempY = m_snapIndexes.y + y;
		setSnapIndexes(tempX, tempY);
	}
	
	public void pauseDragForDuration(float duration)
	{
		m_dragPauseAlarm.start(duration);
	}
	
	/// <summary>
	/// Jumps at once with no easing; the clamp also cancels momentum.
	/// </summary>
	public void moveTo(Vector2 position)
	{
		Vector3 endPosition = clampPosition(position);
		
		m_dragVelocity.x = 0.0f;
		m_dragVelocity.y = 0.0f;
		
		m_reduceDragVelocity.x = 0.0f;
		m_reduceDragVelocity.y = 0.0f;
		
		m_contentTransform.localPosition = endPosition;
	}
	
	/// <summary>
	/// Starts an eased move toward a clamped target. Update skips input and snapping until the
	/// alarm finishes.
	/// </summary>
	public void slideTo(Vector2 position, float duration)
	{
		m_origin = m_contentTransform.localPosition;
		m_target = clampPosition(position);
		
		m_transitionAlarm.start(duration);
		
		m_dragVelocity.x = 0.0f;
		m_dragVelocity.y = 0.0f;
		
		m_reduceDragVelocity.x = 0.0f;
		m_reduceDragVelocity.y = 0.0f;
		
		m_transition = true;
	}
	
	// Editor functions
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		
		// Content dimension box

		Vector3 a = transform.position + new Vector3(-m_halfLimits.x, -m_halfLimits.y);
		Vector3 b = transform.position + new Vector3( m_halfLimits.x, -m_halfLimits.y);
		Vector3 c = transform.position + new Vector3(-m_halfLimits.x,  m_halfLimits.y);
		Vector3 d = transform.position + new Vector3( m_halfLimits.x,  m_halfLimits.y);
		
		Gizmos.DrawLine(a, c);	// Left line
		Gizmos.DrawLine(a, b);	// Bottom line
		Gizmos.DrawLine(d, c);	// Right line
		Gizmos.DrawLine(d, b);	// Top line
		
		// Dimension box
		
		Gizmos.color = Color.blue;
		a = transform.position + new Vector3(-m_dimension.x * 0.5f, -m_dimension.y * 0.5f);
		b = transform.position + new Vector3( m_dimension.x * 0.5f, -m_dimension.y * 0.5f);
		c = transform.position + new Vector3(-m_dimension.x * 0.5f,  m_dimension.y * 0.5f);
		d = transform.position + new Vector3( m_dimension.x * 0.5f,  m_dimension.y * 0.5f);
		
		Gizmos.DrawLine(a, c);	// Left line
		Gizmos.DrawLine(a, b);	// Bottom line
		Gizmos.DrawLine(d, c);	// Right line
		Gizmos.DrawLine(d, b);	// Top line
		
		// Clickable area
		
		Gizmos.color = Color.yellow;
		a = transform.position + new Vector3(-m_clickDimension.x * 0.5f, -m_clickDimension.y * 0.5f);
		b = transform.position + new Vector3( m_clickDimension.x * 0.5f, -m_clickDimension.y * 0.5f);
		c = transform.position + new Vector3(-m_clickDimension.x * 0.5f,  m_clickDimension.y * 0.5f);
		d = transform.position + new Vector3( m_clickDimension.x * 0.5f,  m_clickDimension.y * 0.5f);
		
		Gizmos.DrawLine(a, c);	// Left line
		Gizmos.DrawLine(a, b);	// Bottom line
		Gizmos.DrawLine(d, c);	// Right line
		Gizmos.DrawLine(d, b);	// Top line
		
		// Content size
		
		Gizmos.color = Color.green;
		a = m_content.transform.position + new Vector3(-m_contentSize.x * 0.5f, -m_contentSize.y * 0.5f);
		b = m_content.transform.position + new Vector3( m_contentSize.x * 0.5f, -m_contentSize.y * 0.5f);
		c = m_content.transform.position + new Vector3(-m_contentSize.x * 0.5f,  m_contentSize.y * 0.5f);
		d = m_content.transform.position + new Vector3( m_contentSize.x * 0.5f,  m_contentSize.y * 0.5f);
		
		Gizmos.DrawLine(a, c);	// Left line
		Gizmos.DrawLine(a, b);	// Bottom line
		Gizmos.DrawLine(d, c);	// Right line
		Gizmos.DrawLine(d, b);	// Top line
		
		// Snap nodes
		if (m_snapping)
		{
			Gizmos.color = Color.cyan;
			
			for (int i = 0; i < m_snapPositions.Length; ++i)
			{
				Gizmos.DrawSphere(transform.position + (Vector3)m_snapPositions[i], 0.125f);
			}
		}
	}
}
