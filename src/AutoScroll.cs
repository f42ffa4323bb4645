/*
 * Scrolls the credits RectTransform upward from y = -1950 at 100 units per second, starting again
 * each time the object is enabled. When looping, it snaps back to the start on reaching 1950.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class AutoScroll : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI creditsText;

    private float scrollSpeed = 100f;
    private float textPosBegin = -1950f;

    private float boundaryTextEnd = 1950f;

    [SerializeField] private bool isLooping = true;

    private RectTransform myGOrectTransform;

    private void OnEnable()
    {
        myGOrectTransform = gameObject.GetComponent<RectTransform>();

        myGOrectTransform.localPosition = Vector3.up * textPosBegin;

        StartCoroutine(AutoScrollText());
    }

    IEnumerator AutoScrollText()
    {
        while(myGOrectTransform.localPosition.y < boundaryTextEnd)
        {
            myGOrectTransform.Translate(Vector3.up * scrollSpeed * Time.deltaTime);

            // With looping on, the reset happens before the while test runs again, so the
            // coroutine never ends; with it off, the loop exits once y reaches 1950.
            if(isLooping && myGOrectTransform.localPosition.y >= boundaryTextEnd)
            {
                myGOrectTransform.localPosition = Vector3.up * textPosBegin;
            }

            yield return null;
        }
    }
}
