/*
 * Scrolls a camera horizontally across content of a fixed width, driven by one-finger drags, timed
 * slides and inertia after release, and hides decorative objects that are far from it. initialize
 * sets the clamp range and caches object x positions, and it must run before update, which an
 * outside caller invokes each frame. Each update call takes one path: a running slide, a live
 * drag, or coasting after release. moveTo, slideTo and pauseDragForDuration let other code
 * override the drag. Speeds are in screen meters per second and are clamped to a maximum that
 * Start sets.
 */
using UnityEngine;

public class CameraSlide : MonoBehaviour {
	public float m_min;
	public float m_max;

	public float m_cameraWidth; //horizontal FOV left to right
	public float m_pixelsToMeters; //how many meters == 1 pixel
	
	public AnimationCurve m_velocityFade; //100% -> 0% velocity depending on distance to a target/fade distance

	/// <summary>
	/// Distance after release, scaled by speed relative to m_maxVelocity, over which inertia fades
	/// to zero.
	/// </summary>
	float m_fadeDistance = 20.0f;

	public float m_screenStartX; //screen position, in meters, at the moment where the finger hit the screen
	public float m_previousScreenX;
	public float m_worldStartX; //camera position in world coordinates at the moment where the finger hit the screen
	public float m_lastWorldX;
	public float m_velocity;
	public float m_appliedVelocity;
	/// <summary>
	/// Starts at 1 and becomes 60 in Start, so the clamp is 1 meter per frame at 60 frames per
	/// second, in the units of m_velocity.
	/// </summary>
	float m_maxVelocity = 1.0f;

	public Alarm m_slideAlarm = new Alarm();
	public float m_slideStartX;
	public float m_slideEndX;
	public AnimationCurve m_slideCurve;

	public bool m_noInput;
	public Alarm m_noInputAlarm = new Alarm();

	public RandomMovement[] m_petals;
	public SimpleRipple[] m_simpleRipples;
	public BeamRipple[] m_beamRipples;
	
	public bool m_dragStarted;

	/// <summary>
	/// Ring of the last five per-frame drag speeds. A slot holds 0 when no drag move happened on
	/// its frame, and release averages only the nonzero slots.
	/// </summary>
	float[] m_velocityFrames = new float[5];
	int m_velocityFrameIndex;

    ApplicationManager m_app;

	public void Start () {
		m_app = ApplicationManager.get();
		m_maxVelocity *= 60.0f;
	}

	public void initialize( float cameraWidth, float contentWidth ){
		m_cameraWidth = cameraWidth;
		// Meters per pixel: a 10 m camera on a 1000 px screen gives 0.01.
		m_pixelsToMeters = (cameraWidth / Screen.width);

		// Keeps the camera edges inside content centred on x = 0: content 30 m wide and a 10 m
		// camera give a range of -10 to 10.
		m_min = -(contentWidth * 0.5f) + (cameraWidth * 0.5f);
		m_max = (contentWidth * 0.5f) - (cameraWidth * 0.5f);

		for( int i = 0; i < m_velocityFrames.Length; ++i ){
			m_velocityFrames[i] = 0.0f;
		}

		// Positions are cached once here, so culling in update keeps using these x values even if
		// the objects move later.
		m_petalsX = new float[m_petals.Length];
		for( int i = 0; i < m_petals.Length; ++i ){
			m_petalsX[i] = m_petals[i].transform.position.x;
		}

		m_simpleRipplesX = new float[m_simpleRipples.Length];
		for( int i = 0; i < m_simpleRipples.Length; ++i ){
			m_simpleRipplesX[i] = m_simpleRipples[i].transform.position.x;
		}

		m_beamRipplesX = new float[m_beamRipples.Length];
		for( int i = 0; i < m_beamRipples.Length; ++i ){
			m_beamRipplesX[i] = m_beamRipples[i].transform.position.x;
		}
	}

	float[] m_petalsX;
	float[] m_simpleRipplesX;
	float[] m_beamRipplesX;
	public void update(){
		//this is called once per frame

		m_velocityFrames[ m_velocityFrameIndex ] = 0.0f;

		// The current ring slot was cleared just above, so a frame without a drag move counts as
		// 0. When the no-input alarm reports finished, the pause set by pauseDragForDuration ends
		// and all motion state is reset.
		m_noInputAlarm.step();
		if( m_noInputAlarm.isFinished() ){
			m_noInput = false;
			m_velocity = 0.0f;
			m_appliedVelocity = 0.0f;
			m_dragStarted = false;
		}

		// A running slide overrides drag and inertia. The alarm's progress goes through
		// m_slideCurve and lerps x from the start to the end, with y forced to 0. Velocities are
		// zeroed each frame so no inertia follows the slide.
		if( m_slideAlarm.isRunning() ){
			m_slideAlarm.step();
			float perc = m_slideAlarm.getPercentage();
			perc = m_slideCurve.Evaluate( perc );

			
			transform.position = new Vector3( Mathf.Lerp( m_slideStartX, m_slideEndX, perc ), 0.0f, transform.position.z );

			m_slideAlarm.isFinished();
			m_velocity = 0.0f;
			m_appliedVelocity = 0.0f;
			m_dragStarted = false;
		}
		else{

			// An open window cancels any drag and inertia. The input branch below is then skipped,
			// and the coasting branch finds zero velocity and does nothing.
			if( m_app.Map_hasWindowOpened() ){
				m_velocity = 0.0f;
				m_appliedVelocity = 0.0f;
				m_dragStarted = false;
			}

	        if (!m_app.Map_hasWindowOpened() && !m_noInput && InputManager.getTouchCount() > 0) {
	            InputManager.Touch touch = InputManager.getTouch(0);
				Vector3 pos = transform.position;
				
				// Touch down records the finger and camera positions that the whole drag is
				// measured from.
				if( touch.phase == TouchPhase.Began ){
						m_screenStartX = screenPixelsToScreenMeters( touch.position.x );
						m_previousScreenX = m_screenStartX;
						m_worldStartX = pos.x;
						
						m_velocity = 0.0f;
						m_appliedVelocity = 0.0f;
						
						m_dragStarted = true;
				}
				else if( m_dragStarted ){
				// Ended and Canceled still move the camera to the last finger position before the
				// drag is released.
				if( touch.phase == TouchPhase.Moved ||
					touch.phase == TouchPhase.Stationary ||
					touch.phase == TouchPhase.Canceled ||
					touch.phase == TouchPhase.Ended ){
						
						float touchScreenX = screenPixelsToScreenMeters( touch.position.x );
						
						// Per-frame finger speed in screen meters per second, positive when the
						// finger moves right.
						m_velocity = ( touchScreenX - m_previousScreenX ) * ( 1.0f / Time.deltaTime );
						m_previousScreenX = touchScreenX;
						
						// The camera moves opposite to the finger so the content follows it: a
						// camera starting at world 2 with the finger going from 0 to 1.5 m ends at
						// 0.5.
						float value = m_worldStartX - (touchScreenX - m_screenStartX );

						
						value  = clampX( value );

						transform.position = new Vector3( value, pos.y, pos.z );
						
						if( m_velocity > m_maxVelocity ){
							m_velocity = m_maxVelocity;
						}
						else if( m_velocity < -m_maxVelocity ){
							m_velocity = -m_maxVelocity;
						}

						m_velocityFrames[ m_velocityFrameIndex ] = m_velocity;
						
						// Starting point for measuring how far inertia has carried the camera
						// since release.
						m_lastWorldX = value;
						if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ){
							m_dragStarted = false;
							m_velocity = 0.0f;
							
							
							// Release speed is the mean of the nonzero samples in the ring. For
							// example, 0, 3, 5, 0, 4 gives 12 / 3 = 4. It is 0 only if all five
							// slots are zero.
							int nbFrames = 0;
							float sumVel = 0.0f;
							for( int i = 0; i < m_velocityFrames.Length; ++i ){
								if( m_velocityFrames[i] != 0.0f ){
									sumVel += m_velocityFrames[i];
									nbFrames ++;
								}
							}
							if( nbFrames == 0 ){
								m_velocity = 0.0f;
							}
							else{
								m_velocity = sumVel / nbFrames;
							}
							if( m_velocity > m_maxVelocity ){
								m_velocity = m_maxVelocity;
							}
							else if( m_velocity < -m_maxVelocity ){
								m_velocity = -m_maxVelocity;
							}
						}

						m_appliedVelocity = m_velocity;
					}
				}
	        }else{
	            //no touch => smooth stop at distance

                if (m_velocity != 0.0f) {
                    m_dragStarted = false;
                    Vector3 pos = transform.position;

                    // Progress through the fade, 0 at release and 1 at its end. At speed 30 out of
                    // 60 the fade spans 20 * 0.5 = 10 m, so 5 m travelled gives 0.5, and
                    // m_velocityFade at that point scales the step.
                    float distanceToTarget = Mathf.Abs(pos.x - m_lastWorldX);
                    distanceToTarget /= (m_fadeDistance * (Mathf.Abs(m_velocity) / m_maxVelocity));
                    float vel = m_velocity * Time.deltaTime * m_velocityFade.Evaluate(distanceToTarget);
					// Subtracted because positive velocity means the finger moved right, which
					// moves the camera left.
					float newX = pos.x - vel;
	                if (newX < m_min) {
	                    newX = m_min;
	                    m_velocity = 0.0f;
	                }
	                else if (newX > m_max) {
	                    newX = m_max;
	                    m_velocity = 0.0f;
	                }


	                transform.position = new Vector3(newX, pos.y, pos.z);

	                // Coasting stops once the fade distance is covered, or earlier when a bound is
	                // hit.
	                if (Mathf.Abs(distanceToTarget) >= 0.999f) {
	                    m_velocity = 0.0f;
	                }

	                // Speed actually applied this frame after the fade, before any clamping to the
	                // bounds.
	                m_appliedVelocity = vel * (1.0f / Time.deltaTime);
	            }
			}
		}
		
		// The ring advances every frame, whether or not a drag is active, so each slot is reused
		// five frames later.
		m_velocityFrameIndex ++;
		if( m_velocityFrameIndex >= m_velocityFrames.Length ){
			m_velocityFrameIndex = 0;
		}



		// Objects within 6 m of the camera x (6 squared is 36) are shown and stepped. The rest are
		// hidden and not updated.
		float camX = transform.position.x;
		for( int i = 0; i < m_petalsX.Length; ++i ){
			float delta = m_petalsX[i] - camX;
			float distSq = delta * delta;
			if( distSq < 36.0f ){
				m_petals[i].setVisible( true );
				m_petals[i].update();
			}
			else{
				m_petals[i].setVisible( false );
			}
		}
		
		for( int i = 0; i < m_simpleRipplesX.Length; ++i ){
			float delta = m_simpleRipplesX[i] - camX;
			float distSq = delta * delta;
			if( distSq < 36.0f ){
				m_simpleRipples[i].setVisible( true );
				m_simpleRipples[i].update();
			}
			else{
				m_simpleRipples[i].setVisible( false );
			}
		}

		for( int i = 0; i < m_beamRipplesX.Length; ++i ){
			float delta = m_beamRipplesX[i] - camX;
			float distSq = delta * delta;
			if( distSq < 36.0f ){
				m_beamRipples[i].setVisible( true );
				m_beamRipples[i].update();
			}
			else{
				m_beamRipples[i].setVisible( false );
			}
		}
	}

	public float clampX( float x ){
		if( x < m_min ){
			x = m_min;
		}
		else if( x > m_max ){
			x = m_max;
		}
		return x;
	}

	public float screenPixelsToScreenMeters( float pixelX ){
		// Measured from the screen centre: on a 1000 px screen at 0.01 m per pixel, pixel 750
		// gives 2.5 m.
		pixelX -= Screen.width * 0.5f;
		float x = pixelX * m_pixelsToMeters;
		return x;
	}

	/// <summary>
	/// Jumps at once to the clamped x with y forced to 0, and cancels any drag and inertia.
	/// </summary>
	public void moveTo( float x ){
		m_velocity = 0.0f;
		m_dragStarted = false;

		x = clampX( x );
		transform.position = new Vector3( x, 0.0f, transform.position.z );
	}
	
	/// <summary>
	/// update then animates from the current x to the clamped target over duration, using
	/// m_slideCurve.
	/// </summary>
	public void slideTo( float x, float duration ){
		m_velocity = 0.0f;
		m_dragStarted = false;
	
		m_slideStartX = transform.position.x;
		m_slideEndX = clampX( x );

		m_slideAlarm.start( duration );
	}

	/// <summary>
	/// Blocks touch input until m_noInputAlarm finishes, when update clears m_noInput.
	/// </summary>
	public void pauseDragForDuration( float duration ){
		m_noInput = true;
		m_velocity = 0.0f;
		m_dragStarted = false;
		m_noInputAlarm.start( duration );
	}
}
