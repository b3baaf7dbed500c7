/*
 * Holds a square grid of actions around the hero, stored row by row and looked up by offset.
 * initialize gives every clone and teleport cell a hidden visual and its special sprite,
 * setSprites then gives those visuals their normal sprite, and hideVisuals turns them off again.
 * Cells of other types keep a null visual, and both later methods skip them, so they do nothing
 * for any cell until initialize has run.
 */
using UnityEngine;

[System.Serializable]
public class Pattern
{
	public Action[]		m_actions;
	/// <summary>
	/// The array always holds (2 * radius + 1) squared actions, so the default radius 2 means a 5x5
	/// grid of 25; the editor resizes both together.
	/// </summary>
	[HideInInspector]
	public int			m_radius = 2;
	
	/// <summary>
	/// m_normal is left untouched here and is filled by setSprites, so call that before setSpecial
	/// switches a visual back to normal.
	/// </summary>
	public void	initialize(Transform parent, GameObject clonePrefab, GameObject teleportPrefab, Sprite specialClone, Sprite specialTeleport)
	{
		for (int i = 0; i < m_actions.Length; ++i)
		{
			switch(m_actions[i].m_type)
			{
			case ActionType.clone:
				m_actions[i].m_visual = Object.Instantiate(clonePrefab);
				m_actions[i].m_visual.transform.parent = parent;
				m_actions[i].m_special = specialClone;
				
				m_actions[i].m_spriteRenderer = m_actions[i].m_visual.GetComponent<SpriteRenderer>();
				m_actions[i].m_animator = m_actions[i].m_visual.GetComponent<Animator>();
				
				m_actions[i].m_visual.SetActive(false);
				break;
			case ActionType.teleport:
				m_actions[i].m_visual = Object.Instantiate(teleportPrefab);
				m_actions[i].m_visual.transform.parent = parent;
				m_actions[i].m_special = specialTeleport;
				
				m_actions[i].m_spriteRenderer = m_actions[i].m_visual.GetComponent<SpriteRenderer>();
				m_actions[i].m_animator = m_actions[i].m_visual.GetComponent<Animator>();
				
				m_actions[i].m_visual.SetActive(false);
				break;
			}
		}
	}
	
	public Action		getAction(int xOffset, int yOffset)
	{
		// Offsets must stay within plus or minus radius; with radius 2, offset (1,-1) gives row 1
		// and column 3, index 1 * 5 + 3 = 8, the same row-major order the editor builds.
		return (m_actions[(m_radius + yOffset) * (m_radius * 2 + 1) + (m_radius + xOffset)]);
	}
	
	public void hideVisuals(bool stopAnimation = true)
	{
		for (int i = 0; i < m_actions.Length; ++i)
		{
			if (m_actions[i].m_visual != null)
			{
				m_actions[i].m_visual.SetActive(false);
				
				// Passing false only hides the object and leaves its animator state as it was.
				if (stopAnimation)
					m_actions[i].m_animator.Play("idle");
			}
		}
	}
	
	public void setSprites(Sprite clone, Sprite teleport)
	{
		for (int i = 0; i < m_actions.Length; ++i)
		{
			Action tempAction = m_actions[i];
			
			if (tempAction.m_visual != null)
			{
				// Only the normal sprite is replaced; m_special keeps what initialize gave it.
				if (tempAction.m_type == ActionType.clone)
				{
					tempAction.m_spriteRenderer.sprite = clone;
					tempAction.m_normal = clone;
				}
				else if (tempAction.m_type == ActionType.teleport)
				{
					tempAction.m_spriteRenderer.sprite = teleport;
					tempAction.m_normal = teleport;
				}
			}
		}
	}
}
