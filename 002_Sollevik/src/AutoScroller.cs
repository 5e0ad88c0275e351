/*
 * Scrolls a child ScrollRect up or down at a fixed speed on its own. The position is kept as an
 * offset in content-height units, which Update turns into a normalized position each frame.
 * SetScrollUp and SetScrollDown resync that offset from the current view before setting the
 * direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoScroller : MonoBehaviour
{
    public ScrollRect scrollRect;
    public float WaitForNextFrame = 0.2f;
    public int ScrollStep = 50;

    public bool AutoScroll;
    public bool scrollDown;
    private float currentScrollOffset;
    private void OnEnable()
    {
        scrollRect = GetComponentInChildren<ScrollRect>();

        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = 1.0f;
            // An offset equal to the content height matches normalized position 1, the top of the
            // list.
            currentScrollOffset = scrollRect.content.rect.size.y;
        }
    }


    void Update()
    {
        if (!AutoScroll) return;
        
        if (!scrollDown)
        {
            // Not scrolling down means moving toward the top, at ScrollStep units per second,
            // clamped at the full content height.
            currentScrollOffset += ScrollStep * Time.deltaTime;
            if (currentScrollOffset >= scrollRect.content.rect.size.y)
            {
                currentScrollOffset = scrollRect.content.rect.size.y;
            }

        }
        else
        {
            currentScrollOffset -= ScrollStep * Time.deltaTime;
            if (currentScrollOffset < 0)
            {
                currentScrollOffset = 0;
            }
        }

            scrollRect.verticalNormalizedPosition = currentScrollOffset / scrollRect.content.rect.size.y;
    }

    public void SetScrollUp(bool active)
    {
        // Resyncing picks up any manual drag; e.g. height 800 at position 0.25 gives offset 200.
        currentScrollOffset = scrollRect.content.rect.size.y * scrollRect.verticalNormalizedPosition;
        scrollDown = false;
        AutoScroll = active;
    }

    public void SetScrollDown(bool active)
    {
        currentScrollOffset = scrollRect.content.rect.size.y * scrollRect.verticalNormalizedPosition;
        scrollDown = true;
        AutoScroll = active;
    }

    public void StopScroll()
    {
        AutoScroll = false;
    }
}
