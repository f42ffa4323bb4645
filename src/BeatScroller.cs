using UnityEngine;

public class BeatScroller : MonoBehaviour
{

    public float beatTempo;

    public bool hasStarted;

    float scrollspeed = 2f;

    // Start is called before the first frame update
    void Start()
    {
        // Child count is the note count, so the score per note scales to the chart.
        GameManager.instance.SetScore(transform.childCount);
        // Converts beats per minute to beats per second, e.g. 120 becomes 2.
        beatTempo /= 60f;
        
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.startPlaying)
        {
            // Moves left by 2 units per beat.
            transform.position -= new Vector3(beatTempo * scrollspeed * Time.deltaTime, 0f);
        }
        
    }

    
}
