using UnityEngine;

/// <summary>
/// A player's skill charge under the hero: m_fill is scaled along x from empty (0) to full (1).
/// </summary>
public class SkillBar : MonoBehaviour {
    public Transform m_fill;
    public SpriteRenderer m_icon;
    public Sprite[] m_heroSprites = new Sprite[0];       // Indexed by Skill, optional

    public Skill m_hero = Skill.count;
    public float m_loading = 0.0f;

    public void initialize(Vector3 position, Skill hero) {
        transform.position = position;
        m_hero = hero;
        if ((int)hero < m_heroSprites.Length) {
            m_icon.sprite = m_heroSprites[(int)hero];
        }
        setSkillLoading(0.0f);
    }

    public void setSkillLoading(float loading) {
        m_loading = Mathf.Clamp01(loading);
        m_fill.localScale = new Vector3(m_loading, 1.0f, 1.0f);
    }
}
