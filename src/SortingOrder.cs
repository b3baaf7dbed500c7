using UnityEngine;

public class SortingOrder : MonoBehaviour
{
	public int m_order = 200;

	// Use this for initialization
	void Start ()
	{
		// Applied once at Start; changing m_order later has no effect on the renderer.
		GetComponent<Renderer>().sortingOrder = m_order;
	}
}
