/*
 * Sets up a level button's 1-based number label and its locked, unlocked or finished animation,
 * and enters its level when the map allows it.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour {
	public Animator m_animator;
	public bool m_active;
	public TextMesh m_textMesh;
	public int m_levelIndex = -1;
	
	public void setActive( bool active, int levelIndex, float scale ){
		m_levelIndex = levelIndex;
		string levelIndexString = ( m_levelIndex + 1 ).ToString();
		
		float labelSizeInMeters = 0.4f;
		float metersToPixels = ApplicationManager.ms_metersToPixels;
		float labelSizeInPixels = labelSizeInMeters * metersToPixels;
		
		float chrSizeInMeters = 0.136f; //the size our character is supposed to have
		float chrSizeInPixels = chrSizeInMeters * labelSizeInPixels;
		float pixelsPerMeter = chrSizeInPixels / labelSizeInMeters;
		
		// With 100 pixels per meter and scale 1: the font is 40 px, a character is 5.44 px and
		// there are 13.6 px per meter, so characterSize is about 0.0735. A larger scale shrinks it
		// in proportion.
		float characterSize = 1.0f / scale / pixelsPerMeter;
		
		m_textMesh.text = levelIndexString;
		m_textMesh.fontSize = (int)labelSizeInPixels;
		m_textMesh.characterSize = characterSize;
		
		m_active = active;
		if( active ){
			m_animator.Play("level_unlocked");
		}
		else{
			m_animator.Play("level_locked");
		}
	}
	
	/// <summary>
	/// Passing false leaves the current animation unchanged.
	/// </summary>
	public void setCleared( bool cleared ){
		if( cleared ){
			m_animator.Play("level_finished");
		}
	}

	public void setLevel(){
        // The level index stays -1 until setActive has run.
        if( ApplicationManager.get().Map_canEnterLevel() ){
			ApplicationManager.get().setLevel(m_levelIndex);
			Audio.play( Audio.get().m_levelButton, 1.0f );
		}
	}
}
