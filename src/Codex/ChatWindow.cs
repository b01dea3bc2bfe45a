/*
 * Plays a pop-in animation for a chat bubble each time it is enabled: a quick bounce, a one-second
 * hold, then a fade out while it drifts up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class ChatWindow : Object2D
    {

        [SerializeField] private Text chatText;
        [SerializeField] private float upTime = 0.05f;
        
        public string Message
        {
            get
            {
                return chatText.text;
            }

            set
            {
                 chatText.text = value;
            }
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();

            var canvasGroup = GetComponent<CanvasGroup>();
            // Reset because the previous showing faded it to 0.
            canvasGroup.alpha = 1;
            
            // Positions are read as each tween is made, so with y at 0 and upTime 0.05 the window
            // goes from -10 to 10, settles at 0 by 0.15s, and rises to 10 while fading between 1s
            // and 1.3s.
            LeanTween.move(rect, new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + 10),upTime).setFrom(new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y - 10));

            LeanTween.move(rect, new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y),0.1f).setDelay(upTime);
            var alphaChange = LeanTween.value(gameObject, 1, 0, 0.3f).setDelay(1);
            alphaChange.setOnUpdate(
                (float value) => { canvasGroup.alpha = value; }
            );

            LeanTween.move(rect, new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + 10),0.3f).setDelay(1);
            alphaChange.setDestroyOnComplete(true);
        }
    }
}
