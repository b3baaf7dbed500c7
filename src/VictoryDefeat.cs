/*
 * Shows a victory or defeat panel: show sets the text and plays the appear animation, then after a
 * 0.5 second delay two sphere materials slide their texture offsets from ±1 to zero over 0.16
 * seconds. initialize must run before show, because show writes to the cached materials.
 */
using UnityEngine;
using UnityEngine.UI;

public class VictoryDefeat : MonoBehaviour 
{
	// Use this for initialization
	public void initialize () 
    {
        if (m_top == null)
        {
            Renderer r = m_topSphere.GetComponent<Renderer>();
            // Both spheres are given sorting order 122, and their materials are cached once.
            r.sortingOrder = 122;
            m_top = r.material;
        }

        if (m_bottom == null)
        {
            Renderer r = m_bottomSphere.GetComponent<Renderer>();
            r.sortingOrder = 122;
            m_bottom = r.material;
        }
	}

    // Update is called once per frame
    void Update()
    {
        m_uvDelay.step();

        // When the delay ends, it is reported once, which starts the texture slide.
        if (m_uvDelay.isFinished())
        {
            m_uvAlarm.start(0.16f);
        }

        // The slide alarm steps only while it runs, and only after the delay has ended.
        if (m_uvAlarm.isRunning())
        {
            m_uvAlarm.step();
            float p = m_uvAlarm.getPercentage();
            // At p = 0.5 the offsets are 0.5 and -0.5; the clamps hold both at 0 once p reaches 1.
            m_top.mainTextureOffset = new Vector2(0.0f, Mathf.Max(0.0f, 1.0f - p));
            m_bottom.mainTextureOffset = new Vector2(0.0f, Mathf.Min(0.0f, -1.0f + p));
        }
    }

    public void show(string text)
    {
        // Resets both textures to their starting offsets so each show replays the slide.
        m_top.mainTextureOffset = new Vector2(0, 1);
        m_bottom.mainTextureOffset = new Vector2(0, -1);

        gameObject.SetActive(true);
        m_text.text = text;

        m_uvDelay.start(0.5f);

        m_animator.Play("appear", -1, 0.0f);
    }

    public void hide()
    {
        // Stopping both alarms keeps a pending delay or slide from resuming on the next show.
        m_uvDelay.stop();
        m_uvAlarm.stop();

        gameObject.SetActive(false);
    }

    public bool isActive()
    {
        return gameObject.activeInHierarchy;
    }

    public Animator m_animator = null;
    public GameObject m_topSphere = null;
    public GameObject m_bottomSphere = null;
    public Text m_text = null;

    private Material m_top = null;
    private Material m_bottom = null;

    private Alarm m_uvDelay = new Alarm();
    private Alarm m_uvAlarm = new Alarm();
}
