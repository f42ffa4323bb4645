/*
 * Moves the player between three platforms when the up or down keys (or W and S) are pressed
 * during play, playing a teleport animation each time.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour

{
    public KeyCode teleportUp;
    public KeyCode teleportDown;
    public Animator animator;
    public GameObject[] platforms;
    bool tpUp;
    int currentPos = 0;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if(GameManager.instance.startPlaying)
        {
            if (Input.GetKeyDown(teleportUp) || Input.GetKeyDown(KeyCode.W))
            {
                animator.SetTrigger("TeleportEvent");
                tpUp = true;
                Teleport();
            }

            if (Input.GetKeyDown(teleportDown) || Input.GetKeyDown(KeyCode.S))
            {
                animator.SetTrigger("TeleportEvent");
                tpUp = false;
                Teleport();
            }
        }
        
    }

    void Teleport()
    {
        // currentPos stays within 0 to 2, so platforms needs at least three entries; pressing past
        // either end keeps the player in place.
        if(tpUp && currentPos < 2)
        {
            currentPos++;
        }
        else if(!tpUp && currentPos > 0)
        {
            currentPos--;
        }

        // Stands the player on the chosen platform, e.g. a platform at y = -2 with scale 0.5 puts
        // the player at -1.5.
        transform.position = new Vector2(transform.position.x, platforms[currentPos].transform.position.y + platforms[currentPos].transform.localScale.y);

    }
}
