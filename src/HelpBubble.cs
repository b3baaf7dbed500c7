/*
 * Shows a popup bubble above a target object and, when the bubble's button is tapped, opens a hero
 * screen or a board tip. initialize places the bubble and raises its sprites' sorting orders, and
 * it must run before Update, because Update reads m_app. display and hide act only when a target
 * is set. Each frame, Update restarts a fixing idle animation every 2.5 s and turns a touch that
 * begins and ends inside the button into a call on the application manager.
 */
using UnityEngine;

public class HelpBubble : MonoBehaviour {
	/// <summary>
	/// Skill.count means no hero, and Update then chooses the action by m_tip instead.
	/// </summary>
	public Skill m_hero = Skill.count;
	public BoardTip m_tip;
	
	public Animator m_contentAnimator;
	public Animator m_animator;
	public string m_contentAnimationName = string.Empty;
	public Alarm m_fixingAlarm = new Alarm();
	
	public GameObject m_target;
	
	public int m_sortingOrder;
	public SpriteRenderer[] m_sprites;
	public SpriteRenderer m_infos;
	
	public Transform m_button;
	/// <summary>
	/// Off-screen position used as a marker, so a tap counts only if its start was recorded while
	/// input was accepted.
	/// </summary>
	public Vector2 m_touchStartPosition = new Vector2(-1000.0f, -1000.0f);

    ApplicationManager m_app;
	
	public void initialize( GameObject target ){
        m_app = ApplicationManager.get();
		m_target = target;
		
		// One unit above the target and 2 units lower on z.
		transform.position = m_target.transform.position + new Vector3( 0.0f, 1.0f, -2.0f );
		for( int i = 0; i < m_sprites.Length; ++i ){
			m_sprites[i].sortingOrder = m_sortingOrder;
		}
		
		m_infos.sortingOrder = m_sortingOrder + 1;

		if( m_contentAnimator != null ){
			SpriteRenderer[] contentSprites = m_contentAnimator.gameObject.GetComponentsInChildren< SpriteRenderer >(true);
			for( int i = 0; i < contentSprites.Length; ++ i ){
				SpriteRenderer sr = contentSprites[i];
				// Content sprites keep their relative order but move above the bubble: with a base
				// order of 10, a sprite at 2 moves to 13, above m_infos at 11.
				sr.sortingOrder = sr.sortingOrder + 1 + m_sortingOrder;
			}
		}
		
		//anticipate
		m_fixingAlarm.start( 2.5f );
	}
	
	public void display(){
		if( m_target != null ){
			this.gameObject.SetActive( true );
			m_animator.Play("appear");
			
			if( m_contentAnimator != null ){
				m_contentAnimator.Play( m_contentAnimationName );
			}
		}
	}
	
	public void hide(){
		if ( m_target != null && this.gameObject.activeInHierarchy ){
			m_animator.Play("hidden" );
			this.gameObject.SetActive( false );
		}
	}

	void Update(){
		if( m_target != null ){
			m_fixingAlarm.step();

			// For the fixing animation, the content clip is restarted from its beginning each time
			// the 2.5 s alarm finishes, and the alarm is then started again.
			if( m_contentAnimationName == "fixing_idle" ){
				if( m_fixingAlarm.isFinished() ){
					m_contentAnimator.Play( m_contentAnimationName , -1 , 0.0f );
					m_fixingAlarm.start( 2.5f );
				}
			}
		}

        // This input check runs even when no target is set.
        if (!m_app.Map_hasWindowOpened() && m_app.m_mapComponent.acceptsInput() && InputManager.getTouchCount() > 0) {
            InputManager.Touch touch = InputManager.getTouch(0);
            Vector2 pos = ApplicationManager.get().getCamera().ScreenToWorldPoint(touch.position);

            if (touch.phase == TouchPhase.Began) {
                m_touchStartPosition = pos;
            }
            else if (touch.phase == TouchPhase.Ended) {
                Rectangle2 buttonBounds = new Rectangle2();
                buttonBounds.center = m_button.transform.position;
                // The button's bounds use its world position, with a size equal to its local scale
                // times the local scale of this object's first child.
                buttonBounds.size = Vector2.Scale(m_button.transform.localScale, transform.GetChild(0).localScale);

                bool canEnter = m_app.Map_canEnterLevel();
                // A tap needs both its start and end inside the button, and the map must allow
                // entering a level.
                if (canEnter && buttonBounds.contains(m_touchStartPosition) && buttonBounds.contains(pos)) {
                    if (m_hero != Skill.count) {
                        switch (m_hero) {
                            case Skill.warrior:
                                m_app.showMapHeroWarrior();
                                Audio.play(Audio.get().m_button, 1.0f);
                                break;
                            case Skill.priest:
                                m_app.showMapHeroPriest();
                                Audio.play(Audio.get().m_button, 1.0f);
                                break;
                            case Skill.robot:
                                m_app.showMapHeroRobot();
                                Audio.play(Audio.get().m_button, 1.0f);
                                break;
                            case Skill.ninja:
                                m_app.showMapHeroNinja();
                                Audio.play(Audio.get().m_button, 1.0f);
                                break;
                        }
                    }
                    else {
                        switch (m_tip) {
                            case BoardTip.fixing:
                                m_app.showFixingBoardTip();
                                Audio.play(Audio.get().m_button, 1.0f);
                                break;
                            case BoardTip.teleporter:
                                m_app.showTeleporterBoardTip();
                                Audio.play(Audio.get().m_button, 1.0f);
                                break;
                            case BoardTip.neutral:
                                m_app.showNeutralBoardTip();
                                Audio.play(Audio.get().m_button, 1.0f);
                                break;
                        }
                    }
                }
            }
        }
        else {
            // Any frame without usable touch resets the start, so a touch that began while input
            // was blocked cannot trigger an action.
            m_touchStartPosition = new Vector2(-1000.0f, -1000.0f);
        }
	}
}
