/*
 * Turns a screen touch into UI event hits by casting the camera's pointer ray into the 2D physics
 * world and reporting every collider it crosses as a RaycastResult. Each hit gets a sorting layer
 * and order from the first source that yields one, in this order: a sorting group, a
 * SpriteRenderer, an Image's Canvas, then the serialized defaults. With those values the
 * EventSystem can rank 2D objects the way they are drawn. Nothing is reported when there is no
 * event camera or no active touch.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [AddComponentMenu("Event/Farm UI 2D Raycaster")]
    [RequireComponent(typeof(Camera))]
    public sealed class FarmUI2dRaycaster : PhysicsRaycaster
    {
        /// <summary>
        /// Each flag turns one sorting source on; a disabled source is skipped and the next enabled
        /// one is tried.
        /// </summary>
        [SerializeField] private bool readSortingFromSpriteRenderers = false;
        [SerializeField] private bool readSortingFromImageCanvas = false;
        [SerializeField] private bool readSortingFromSortingGroup = false;

        /// <summary>
        /// Applied to any hit for which no enabled source produced a sorting value.
        /// </summary>
        [SerializeField] private int defaultSortingLayer;
        [SerializeField] private int defaultSortingOrder;

        private FarmUI2dRaycaster()
        {
        }
        
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera cameraEv = eventCamera;
            if (cameraEv == null)
            {
                return;
            }

            // If there are no touches, abort early. Unity may dispatch ray casts erroneously on some devices.
            if (Input.touchCount <= 0)
            {
                return;
            }

            // The ray starts at the camera and passes through the pointer's screen position.
            Ray ray = cameraEv.ScreenPointToRay(eventData.position);
            
            // The ray length spans the camera's depth range, e.g. near 0.3 and far 1000 give 999.7
            // units.
            float distanceToClipPlane = cameraEv.farClipPlane - cameraEv.nearClipPlane;

            // finalEventMask combines the raycaster's event mask with the camera's culling mask,
            // so only colliders on those layers are hit.
            RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(ray, distanceToClipPlane, finalEventMask);

            if (hits.Length != 0)
            {
                for (int i = 0, length = hits.Length; i < length; i++)
                {
                    // int.MaxValue marks that no source has been found yet. Each later source runs
                    // only while the layer still holds this value, so the first source that finds
                    // a component wins.
                    int sortingLayer = int.MaxValue;
                    int sortingOrder = int.MaxValue;

                    var hitGO = hits[i].collider.gameObject;
                    if (readSortingFromSortingGroup)
                    {
                        // An ISortingGroupProvider on the hit object picks which SortingGroup
                        // applies; without one, a SortingGroup on the object itself is used.
                        var provider = hitGO.GetComponent<ISortingGroupProvider>();
                        if (provider == null)
                        {
                            var sortingGroup = hitGO.GetComponent<SortingGroup>();
                            if (sortingGroup != null)
                            {
                                sortingLayer = sortingGroup.sortingLayerID;
                                sortingOrder = sortingGroup.sortingOrder;
                            }
                        }
                        else
                        {
                            var sortingGroup = provider.GetRelevantSortingGroup();
                            if (sortingGroup != null)
                            {
                                sortingLayer = sortingGroup.sortingLayerID;
                                sortingOrder = sortingGroup.sortingOrder;
                            }
                        }
                    }


                    if (readSortingFromSpriteRenderers && sortingLayer == int.MaxValue)
                    {
                        SpriteRenderer spriteRenderer = hits[i].collider.gameObject.GetComponent<SpriteRenderer>();
                        if (spriteRenderer != null)
                        {
                            sortingLayer = spriteRenderer.sortingLayerID;
                            sortingOrder = spriteRenderer.sortingOrder;
                        }
                    }

                    if (readSortingFromImageCanvas && sortingLayer == int.MaxValue)
                    {
                        Image sourceImage = hits[i].collider.gameObject.GetComponent<Image>();
                        if (sourceImage != null)
                        {
                            Canvas canvas = sourceImage.canvas;
                            if (canvas != null)
                            {
                                sortingLayer = canvas.sortingLayerID;
                                sortingOrder = canvas.sortingOrder;
                            }
                        }
                    }

                    // The order is replaced together with the layer, so both values always come
                    // from the same source.
                    if (sortingLayer == int.MaxValue)
                    {
                        sortingLayer = defaultSortingLayer;
                        sortingOrder = defaultSortingOrder;
                    }


                    // Distance runs from the camera to the hit collider's transform position, not
                    // to the contact point. Index is the result's position in the list at append
                    // time, which the EventSystem can use to order results.
                    var result = new RaycastResult
                    {
                        gameObject = hits[i].collider.gameObject,
                        module = this,
                        distance = Vector3.Distance(cameraEv.transform.position, hits[i].transform.position),
                        worldPosition = hits[i].point,
                        worldNormal = hits[i].normal,
                        screenPosition = eventData.position,
                        index = resultAppendList.Count,
                        sortingLayer = sortingLayer,
                        sortingOrder = sortingOrder
                    };
                    resultAppendList.Add(result);
                }
            }
        }
    }
}
