/*
 * A pooled indicator that sits at an indicator object's position and passes taps on itself to that
 * object. Pointer down and up events go to an input handler built in Awake. Its tap action calls
 * OnIndicatorTapped on whichever indicator object is assigned at that moment. Assigning an object
 * also moves the indicator onto the object, and returning to the pool clears the assignment.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PELSALIA.AoK
{
    public class AProgressIndicatorComponent : AGameObjectPoolable, IPointerDownHandler, IPointerUpHandler, IIndicatorComponent
    {
        private IsoInputHandler inputHandler;
        private IIndicatorObject indicatorObject;

        [SerializeField]
        private float fixedZPosition;

        [SerializeField]
        private Vector3 pixelPerUnitScaleAdjustments = new Vector3(0.1f, 0.1f, 0.1f);

        public bool Active
        {
            set => gameObject.SetActive(value);
        }

        protected void Awake()
        {
            // The lambda reads the indicatorObject field when a tap happens, not when Awake runs,
            // so a reused pooled indicator reports taps to the object it was most recently given.
            inputHandler = new IsoInputHandler(StartCoroutine, StopCoroutine)
            {
                TapAction = () => { indicatorObject.OnIndicatorTapped(); }
            };
        }

        protected virtual void Start()
        {
            transform.localScale = pixelPerUnitScaleAdjustments;
        }

        public IIndicatorObject IndicatorObject
        {
            set
            {
                indicatorObject = value;
                if (indicatorObject != null)
                {
                    var indicatorPosition = indicatorObject.IndicatorPosition;
                    // Only x and y come from the object; z is replaced so every indicator sits at
                    // its configured depth. For example, an object at (3, 5, 9) with
                    // fixedZPosition -1 puts the indicator at (3, 5, -1).
                    indicatorPosition.z = fixedZPosition;
                    transform.position = indicatorPosition;
                }
            }

            get => indicatorObject;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            inputHandler.HandlePointerDown(eventData, CameraService.MainCamera.CameraPosition);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            inputHandler.HandlePointerUp();
        }

        public override void OnReturnToPool()
        {
            base.OnReturnToPool();
            indicatorObject = null;
        }
    }
}
