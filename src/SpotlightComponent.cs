/*
 * A UI Image that catches pointer down, up and click itself and then forwards each one to the UI
 * beneath it. For each event it raycasts at its own screen position and skips itself and its
 * parent. It hands the event to the first hit that handles it, falling back to that hit's root
 * object, and then raises HitRaycastObject. A Target transform makes it follow a scene object
 * every frame via WorldToCanvas. While its Tween is playing it rejects raycasts and forwards
 * nothing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// This component is able to mask raycast events through the use of a image target
    /// </summary>
    public class SpotlightComponent : Image, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// Hits are cleared and gathered again on every pointer event, so only current hits stay
        /// in the list.
        /// </summary>
        private List<GameObject> hits;
        /// <summary>
        /// Cached in Awake; hits on the parent are skipped so the event never returns to the
        /// container.
        /// </summary>
        private Transform        parent;
        /// <summary>
        /// Set by ExecuteEvent when some handler ran; each pointer handler reads and resets it so
        /// HitRaycastObject fires at most once per event.
        /// </summary>
        private bool             IsExecuteEvent;
        private Transform target;



        /// <summary>
        /// Raised after a pointer event reached a handler on an object under the spotlight.
        /// </summary>
        public event Action HitRaycastObject;

        /// <summary>
        /// Setting a target snaps the spotlight onto it, and Update keeps following it; null stops
        /// following and leaves the last position. Example: viewport point (0.75, 0.5) on an
        /// 800x600 canvas gives (200, 0); without any camera the position becomes Vector2.zero.
        /// </summary>
        public Transform Target { 
            private get{ return target; }
            set
            {
                if (value != null)
                    rectTransform.anchoredPosition = canvas.WorldToCanvas(value.position);
                target = value;
            }
        }

        public ImageScaler ImageScaler { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            parent = transform.parent;
            this.ImageScaler = GetComponent<ImageScaler>();

        }

        /// <summary>
        /// The hits list exists only while enabled; OnDisable drops it again.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            this.hits          = new List<GameObject>();
            this.IsExecuteEvent = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            hits         = null;
            this.Tween = null;
        }

        protected void Update()
        {
            if(Target != null)
                rectTransform.anchoredPosition = canvas.WorldToCanvas(Target.position);
        }

        /// <summary>
        /// ExecuteEvents.Execute returns true only when the object had a handler of type T. If the
        /// hit object has none, only the hierarchy root is tried, not the ancestors in between.
        /// </summary>
        private bool ExecuteEvent<T>(BaseEventData eventData, Transform hitObject, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
        {
            if (ExecuteEvents.Execute(hitObject.gameObject, eventData, handler))
            {
                this.IsExecuteEvent = true;
                return true;
            }
            var hitRoot = hitObject.root;
            if (hitRoot != null && ExecuteEvents.Execute(hitRoot.gameObject, eventData, handler))
            {
                this.IsExecuteEvent = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// hits is emptied even when the tween check returns early, so an animating spotlight
        /// forwards nothing. The event's position is overwritten with the spotlight pivot's screen
        /// point, and handlers then receive that changed position.
        /// </summary>
        private void UpdateHits(PointerEventData eventData)
        {
            if (hits != null)
                hits.Clear();

            if (Tween != null && Tween.IsInitialized() && Tween.IsPlaying())
                return;

            var results = new List<RaycastResult>();
            eventData.position = RectTransformUtility.WorldToScreenPoint(this.canvas.worldCamera, rectTransform.position);
            EventSystem.current.RaycastAll(eventData, results);

            foreach (var result in results)
            {
                GameObject hitObject = result.gameObject;
                // Skips the spotlight and its parent so the event is not bounced back to itself or
                // its container.
                if (hitObject == this.gameObject || hitObject == parent.gameObject)
                    continue;
                if (hits != null && hitObject != null)
                {
                    hits.Add(hitObject);
                }
            }
        }

        /// <summary>
        /// Forwards to the first hit, in RaycastAll's sorted order with the topmost first, that
        /// handles pointer down.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            this.UpdateHits(eventData);

            for (var i = 0; i < hits.Count; i++)
            {
                if (hits[i] != null && hits[i].transform != null)
                {
                    var hitObject = hits[i].transform;
                    if (ExecuteEvent(eventData, hitObject, ExecuteEvents.pointerDownHandler))
                        break;
                }
            }

            if (IsExecuteEvent)
            {
                HitRaycastObject.Dispatch();
                this.IsExecuteEvent = false;
            }
        }

        /// <summary>
        /// Same forwarding as OnPointerDown, for pointer up.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            this.UpdateHits(eventData);

            for (var i = 0; i < hits.Count; i++)
            {
                if (hits[i] != null && hits[i].transform != null)
                {
                    var hitObject = hits[i].transform;
                    if (ExecuteEvent(eventData, hitObject, ExecuteEvents.pointerUpHandler))
                        break;
                }
            }

            if (IsExecuteEvent)
            {
                HitRaycastObject.Dispatch();
                this.IsExecuteEvent = false;
            }
        }

        /// <summary>
        /// Same forwarding as OnPointerDown, for clicks.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            this.UpdateHits(eventData);

            for (var i = 0; i < hits.Count; i++)
            {
                if (hits[i] != null && hits[i].transform != null)
                {
                    var hitObject = hits[i].transform;
                    if (ExecuteEvent(eventData, hitObject, ExecuteEvents.pointerClickHandler))
                        break;
                }
            }

            if (IsExecuteEvent)
            {
                HitRaycastObject.Dispatch();
                this.IsExecuteEvent = false;
            }
        }

        private Tween Tween { get; set; }

        private bool IsClickable
        {
            get
            {
                return this.Tween == null || !this.Tween.IsPlaying();
            }
        }

        /// <summary>
        /// Adds the tween check to Image's own test, such as its alpha hit threshold.
        /// </summary>
        public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return this.IsClickable && base.IsRaycastLocationValid(screenPoint, eventCamera);
        }
    }
}
