using UnityEngine;

public class ScrollManager : MonoBehaviour
{
    public Material scrolling;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(GameManager.instance.startPlaying)
        {
            // Swaps to the scrolling material once play starts. The material stays after a pause.
            if (GetComponent<SpriteRenderer>().sharedMaterial != scrolling)
            {
                GetComponent<SpriteRenderer>().material = scrolling;
            }
        }
        
        
    }
}
