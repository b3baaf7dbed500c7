using UnityEngine;

[System.Serializable]
public class Action
{
	public int m_xOffset;
	public int m_yOffset;
	public ActionType m_type;		// The type of action

	public GameObject m_visual;	// We don't want a GameObject for the action, but if we want to see our controller visuals, we store the visuals as an action
	
	public SpriteRenderer  m_spriteRenderer;
	public Animator m_animator;
	public Sprite	m_normal;
	public Sprite	m_special;

	// True if the action moves the hero
	public bool	isAMove()
	{
		return (m_type == ActionType.clone || m_type == ActionType.teleport);
	}

	public void setSpecial(bool special)
	{
		// The sprite is checked first, so the animation restarts only when the look really
		// changes.
		if (special)
		{
			if (m_spriteRenderer.sprite != m_special)
			{
				m_spriteRenderer.sprite = m_special;
				m_animator.Play("pulse");
			}
		}
		else
		{
			if (m_spriteRenderer.sprite != m_normal)
			{
				m_spriteRenderer.sprite = m_normal;
				m_animator.Play("idle");
			}
		}
	}
}
