using UnityEngine;

public class EffectObject : MonoBehaviour
{
    public float lifetime = 0.5f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

        // Schedules destruction on every frame; the first call removes the object lifetime seconds
        // later.
        Destroy(gameObject, lifetime);
        
    }
}
