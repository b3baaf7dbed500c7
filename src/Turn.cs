using UnityEngine;

public class Turn : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
    {
        // 5 degrees per second around z, independent of frame rate.
        transform.Rotate(0.0f, 0.0f, 5.0f * Time.deltaTime);
	}
}
