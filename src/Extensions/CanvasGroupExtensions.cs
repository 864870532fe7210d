/*
 * Adds Show and Hide to CanvasGroup. Show activates the object before making it visible and
 * interactive, and Hide clears those settings and deactivates the object last.
 */
using UnityEngine;

namespace Extensions
{
    public static class CanvasGroupExtensions
    {
        public static void Show(this CanvasGroup c)
        {
            c.gameObject.SetActive(true); // Ensure it's active first
            c.alpha = 1f;
            c.interactable = true;
            c.blocksRaycasts = true;
        }

        public static void Hide(this CanvasGroup c)
        {
            c.alpha = 0f;
            c.interactable = false;
            c.blocksRaycasts = false;
            c.gameObject.SetActive(false); // disables rendering completely
        }
    }
}
