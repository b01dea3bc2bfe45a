/*
 * A ScrollRect that snaps its normalized position to evenly spaced pages and keeps the current
 * page in hIndex and vIndex. Drags arrive through an ObservableEventTrigger added in Start: a
 * horizontal drag that ends within 0.2 s of beginning moves hIndex one page, and a slower drag
 * rounds the resting position to the nearest page. Arrow buttons, loop buttons and the AutoScroll
 * coroutine also change hIndex and raise forcePositionUpdate. Update then recomputes
 * targetPosition, eases normalizedPosition toward it and emits scrollEnd on arrival. The per-page
 * steps must be set by Awake or InitPageNum before any snapping.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using Unity.Linq;
using System;
using UniRx;
using UniRx.Triggers;

namespace Codex
{
    public class ScrollRectSnap : ScrollRect
    {
        /// <summary>
        /// Start and end pointer positions of a drag, used only to find the flick direction.
        /// </summary>
        Vector3 touchStartPos;
        Vector3 touchEndPos;

        public ReactiveProperty<int> hIndex = new ReactiveProperty<int>();
        public ReactiveProperty<int> vIndex = new ReactiveProperty<int>();
        /// <summary>
        /// Horizontal needs at least two pages to give a finite step; with 3 pages the step is 0.5,
        /// so pages sit at 0, 0.5 and 1.
        /// </summary>
        public int horizontalPages = 3;
        public int verticalPages = 3;

        /// <summary>
        /// Easing rate: multiplied by Time.deltaTime, it gives the fraction of the remaining
        /// distance covered each frame.
        /// </summary>
        public float smooth = 15f;
        public float snap = 0.15f;

        private Vector2 targetPosition;
        private float hPerPage;
        private float vPerPage;

        private bool dragging;
        /// <summary>
        /// Frame count that auto-scroll waits per page; drags and buttons copy it back into
        /// updateTime to restart the countdown.
        /// </summary>
        int casheTime;
        int updateTime;
        /// <summary>
        /// True from drag start until FlickOff runs 0.2 s later or a horizontal flick is handled;
        /// decides flick versus slow drag.
        /// </summary>
        bool isFlick;

        bool isSeLoaded;

        Subject<Unit> scrollEnd = new Subject<Unit>();

        bool pauseautoscroll = false;

        [SerializeField] private Button leftScrollButton;
        [SerializeField] private Button rightScrollButton;
        [SerializeField] private Button leftLoopScrollButton;
        [SerializeField] private Button rightLoopScrollButton;
        ObservableEventTrigger inputTrigger;

        /// <summary>
        /// Read and cleared by Update, which then re-snaps targetPosition to the current indices.
        /// </summary>
        public bool forcePositionUpdate = false;

        /// <summary>
        /// Before Start adds the trigger this does nothing; otherwise it also toggles this
        /// component, which stops or resumes the easing in Update.
        /// </summary>
        public void SetInputEnable(bool flag)
        {
            if (inputTrigger != null)
            {
                inputTrigger.enabled = flag;
                this.enabled = flag;
            }
        }
        public IObservable<Unit> ScrollEndAsObservable()
        {
            return scrollEnd.AsObservable();
        }
        void Awake()
        {
            // Example: 3 pages give 1f / 2 = 0.5 per page.
            hPerPage = 1f / (horizontalPages - 1);
            vPerPage = 1f / (verticalPages - 1);


        }

        void Start()
        {
            // Snaps to the initial indices before any input arrives.
            targetPosition = GetSnapPosition();
            onClickLeftArrowButton();
            onClickRightArrowButton();
            onClickLeftLoopArrowButton();
            onClickRightLoopArrowButton();

            inputTrigger = this.gameObject.SafeAddComponent<ObservableEventTrigger>();
            // ThrottleFirst drops further begin-drag events within 100 ms of the first one.
            inputTrigger.OnBeginDragAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(100)).Subscribe(value =>
            {
                updateTime = casheTime;
                isFlick = true;
                touchStartPos = value.position;
                // Opens the 0.2 s flick window; a drag ending after FlickOff runs is treated as a
                // slow drag.
                Invoke("FlickOff",0.2f);
                // The OnBeginDrag override is empty, so ScrollRect's own drag starts only through
                // this call.
                base.OnBeginDrag(value);
                // Stops Update from easing toward the target while the finger moves the content.
                dragging = true;


            }).AddTo(this.gameObject);

            inputTrigger.OnEndDragAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(100)).Subscribe(value =>
            {
                touchEndPos = value.position;
                if (isFlick)
                {
                    float diffx = (touchEndPos.x - touchStartPos.x);
                    float diffy = (touchEndPos.y - touchStartPos.y);

                    // Only a mostly horizontal flick changes the page; a vertical flick leaves the
                    // target as it was, so Update eases back to it.
                    if (Mathf.Abs(diffy) < Mathf.Abs(diffx))
                    {
                        forcePositionUpdate = true;
                        // A rightward finger movement (positive dx) goes to the previous page,
                        // clamped at page 0.
                        if (diffx > 0)
                        {
                            if (hIndex.Value > 0)
                            {
                                hIndex.Value -= 1;
                            }

                        }
                        else
                        {
                            if (hIndex.Value < horizontalPages - 1)
                            {
                                hIndex.Value += 1;
                            }
                        }

                        isFlick = false;

                    }
                }
                else
                {
                    // A slow drag picks its page from where the content was released.
                    if (normalizedPosition.x > targetPosition.x)
                        snap = 0.1f;
                    else
                        snap = -0.1f;
                    UpdateIndex();
                    targetPosition = GetSnapPosition();
                }
                dragging = false;
            }).AddTo(this.gameObject);
        }

        /// <summary>
        /// Redefines the page grid at runtime and re-snaps without clamping the current indices to
        /// the new counts.
        /// </summary>
        public void InitPageNum(int hPages = 3, int vPages = 1)
        {
            horizontalPages = hPages;
            verticalPages = vPages;

            hPerPage = 1f / (horizontalPages - 1);
            // A single vertical page gets a step of 0 rather than a division by zero.
            vPerPage = verticalPages > 1 ? 1f / (verticalPages - 1) : 0f;
            targetPosition = GetSnapPosition();
        }

        void Update()
        {
            // Eases only when released and away from the target.
            if (!dragging && normalizedPosition != targetPosition)
            {
                // Example: smooth 15 at 60 fps closes 15 × 0.0167 ≈ 25% of the remaining gap per
                // frame.
                normalizedPosition = Vector2.Lerp(normalizedPosition, targetPosition, smooth * Time.deltaTime);

                // Near the target it jumps there exactly, so the condition above turns false and
                // scrollEnd fires once per arrival.
                if (Vector2.Distance(normalizedPosition, targetPosition) < 0.009f)
                {
                    scrollEnd.OnNext(Unit.Default);
                    normalizedPosition = targetPosition;
                }
            }
            // Runs after the easing step, so a new target takes effect from the next frame.
            if (forcePositionUpdate)
            {
                forcePositionUpdate = false;
                targetPosition = GetSnapPosition();
            }
        }

        /// <summary>
        /// Left empty so the event system's direct call does nothing; the throttled handler in
        /// Start calls the base method instead.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
        }

        void UpdateIndex()
        {
            int someIndex = -1;
            int OtherIndex = -1;
            if (horizontal && horizontalPages > 0)
            {
                someIndex = Mathf.RoundToInt((normalizedPosition.x + snap) / hPerPage);
                // Rounds to the nearest page: with step 0.5, x = 0.7 gives 1.4, which rounds to
                // page 1.
                someIndex = Mathf.RoundToInt((normalizedPosition.x) / hPerPage);
                someIndex = Mathf.Clamp(someIndex, 0, horizontalPages - 1);
                hIndex.Value = someIndex;
            }

            if (vertical && verticalPages > 0)
            {
                OtherIndex = Mathf.RoundToInt(normalizedPosition.y / vPerPage);
                OtherIndex = Mathf.Clamp(OtherIndex, 0, verticalPages - 1);
                vIndex.Value = OtherIndex;
            }
        }

        /// <summary>
        /// An axis that is disabled or has no pages keeps its current position instead of snapping.
        /// </summary>
        Vector2 GetSnapPosition()
        {
            return new Vector2
            (
                !horizontal || horizontalPages <= 0 ? normalizedPosition.x : hIndex.Value * hPerPage,
                !vertical || verticalPages <= 0 ? normalizedPosition.y : vIndex.Value * vPerPage
            );
        }

        public void PauseAutoScroll(bool pausestatus)
        {
            pauseautoscroll = pausestatus;
        }
        /// <summary>
        /// Advances hIndex one page every duration seconds and wraps from the last page to page 0;
        /// the timing assumes about 60 frames per second.
        /// </summary>
        public IEnumerator AutoScroll( int duration )
        {
            // Example: duration 5 gives 300 frames per page.
            casheTime = updateTime = duration * 60;

            // Unity's overloaded null check ends the loop once this component is destroyed.
            while( this!= null)
            {
                // While paused, the countdown holds its value and resumes from it later.
                if (pauseautoscroll)
                {
                    yield return null;
                    continue;

                }

                updateTime--;
                if( updateTime < 0 )
                {
                    forcePositionUpdate = true;

                    if (hIndex.Value < horizontalPages - 1)
                    {
                        hIndex.Value += 1;
                    }
                    else
                    {
                        hIndex.Value = 0;
                    }
                    updateTime = casheTime;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Called by name through Invoke from the begin-drag handler.
        /// </summary>
        public void FlickOff()
        {
            isFlick = false;
        }
        private void onClickLeftArrowButton()
        {
            if (leftScrollButton == null)
            {
                return;
            }
            // Do raises forcePositionUpdate before the Where filter, so a click on the first page
            // still re-snaps the target.
            leftScrollButton.OnClickAsObservable().Do(_ =>
            {
                forcePositionUpdate = true;
            }).Where(_ => hIndex.Value > 0).Subscribe(_ =>
            {
                hIndex.Value -= 1;
                updateTime = casheTime;
            }).AddTo(leftScrollButton.gameObject);

        }
        private void onClickRightArrowButton()
        {
            if (rightScrollButton == null)
            {
                return;

            }
            rightScrollButton.OnClickAsObservable().Do(_ =>
            {
                forcePositionUpdate = true;
            }).Where(_ => hIndex.Value < horizontalPages - 1).Subscribe(_ =>
            {
                hIndex.Value += 1;

                updateTime = casheTime;
            }).AddTo(rightScrollButton.gameObject);

        }
        private void onClickLeftLoopArrowButton()
        {
            if (leftLoopScrollButton == null)
            {
                return;
            }
            // Loop variant: from page 0 it wraps to the last page.
            leftLoopScrollButton.OnClickAsObservable().Do(_ =>
            {
                forcePositionUpdate = true;
            }).Subscribe(_ =>
            {
                if (hIndex.Value > 0)
                {
                    hIndex.Value -= 1;
                }
                else
                {
                    hIndex.Value = horizontalPages - 1;

                }
                updateTime = casheTime;

            }).AddTo(leftLoopScrollButton.gameObject);
        }
        private void onClickRightLoopArrowButton()
        {
            if (rightLoopScrollButton == null)
            {
                return;
            }
            // Loop variant: from the last page it wraps to page 0.
            rightLoopScrollButton.OnClickAsObservable().Do(_ =>
            {
                forcePositionUpdate = true;
            }).Subscribe(_ =>
            {
                if (hIndex.Value < horizontalPages - 1)
                {
                    hIndex.Value += 1;
                }
                else
                {
                    hIndex.Value = 0;

                }
                updateTime = casheTime;
            }).AddTo(rightLoopScrollButton.gameObject);
        }
        /// <summary>
        /// Adds resourceObject under content through Unity.Linq's GameObject.Add, or returns null
        /// when content is unset.
        /// </summary>
        GameObject Add(GameObject resourceObject)
        {
            if (null == content)
            {
                return null;
            }
            return content.gameObject.Add(resourceObject);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            hIndex.Dispose();
            vIndex.Dispose();
            if (scrollEnd != null)
            {
                // Completing lets subscribers finish, and clearing the field stops a second
                // completion.
                scrollEnd.OnCompleted();
                scrollEnd = null;
            }
        }
    }
}
