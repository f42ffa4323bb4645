/*
 * Turns lane key presses during play into hits or misses. Right (Right Arrow or D) and left (Left
 * Arrow or A) each trigger a player animation, then look up the closest note in that lane within
 * range of this object.
 */
using UnityEngine;

public class GetInput : MonoBehaviour
{

    public Animator  playerAnimator;
    /// <summary>
    /// Maximum distance, in world units, between this object and a note for the press to count.
    /// </summary>
    const float range = 0.875f;

    // Start is called before the first frame update
    void Start()
    {
        playerAnimator = GetComponentInParent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.startPlaying)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
            {
                playerAnimator.SetTrigger("HitEvent2");
                GameObject hitObject = NoteContainer.FindClosestRightNote(transform.position, range);
                if (hitObject != null && hitObject.GetComponent<NoteObject>() != null)
                {
                    // Scoring is left to NoteObject.Update, which reads this flag on its next
                    // update and judges the hit Good or Perfect.
                    hitObject.GetComponent<NoteObject>().readyToDestroy = true;
                }
                else
                {
                    GameManager.instance.NoteMissed();
                }

            }

            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
            {
                playerAnimator.SetTrigger("HitEvent");
                GameObject hitObject = NoteContainer.FindClosestLeftNote(transform.position, range);
                if (hitObject != null && hitObject.GetComponent<NoteObject>() != null)
                {
                    hitObject.GetComponent<NoteObject>().readyToDestroy = true;
                }
                else
                {
                    GameManager.instance.NoteMissed();
                }
                
            }

        }

    }


}
