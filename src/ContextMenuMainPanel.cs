/*
 * Builds context menu component proxies from type names in ContextMenuConfig and lets at most one
 * of them occupy each ContextMenuPosition. Load creates the proxies by reflection and hands each
 * one this panel and its RectTransform. PropertiesUpdated adds every proxy whose CheckDisplay
 * passes to a free position, while RequestDisplay and HideDisplay let callers claim or release a
 * position directly. Show and Hide pass through to the proxies that hold a position, and every
 * change to the held positions reruns the footer layout. Load must run before PropertiesUpdated
 * and Unload, since they walk the proxy array it builds.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public class ContextMenuMainPanel : APanelView<ContextMenuProperties>
    {
        [SerializeField]
        public float homeButtonOffset;
        
        [SerializeField]
        public ContextMenuConfig ContextMenuConfig;
        
        [SerializeField]
        public GameObject Footer;

        [SerializeField]
        private GameObject footerBackground;
        
        [SerializeField]
        private GameObject leftDeco;
        
        [SerializeField]
        private GameObject rightDeco;
        
        [SerializeField]
        private GameObject divider;
        
        [SerializeField]
        public Button FreespaceClickArea;
        
        /// <summary>
        /// Holds the occupied positions, and the footer logic reads only which keys are present. It
        /// is emptied when the context menu closes.
        /// </summary>
        private readonly Dictionary<ContextMenuPosition, AContextMenuComponentProxy> activeComponentProxies =
            new Dictionary<ContextMenuPosition, AContextMenuComponentProxy>();

        /// <summary>
        /// Has the same length and order as ComponentProxyTypeStrings, and an entry stays null when
        /// its type name does not resolve.
        /// </summary>
        private AContextMenuComponentProxy[] componentProxies;
        
        public override void Load()
        {
            ContextMenuService.ContextMenuClosed += OnContextMenuClosed;
            FreespaceClickArea.onClick.AddListener(OnFreespaceClicked);

            // Sized to the full list rather than to the resolved types, so each proxy keeps the
            // index of its type string.
            componentProxies = new AContextMenuComponentProxy[ContextMenuConfig.ComponentProxyTypeStrings.Length];
            for (int i = 0; i < ContextMenuConfig.ComponentProxyTypeStrings.Length; i++)
            {
                Type type = Type.GetType(ContextMenuConfig.ComponentProxyTypeStrings[i]);

                //type might not exist in an older app -> skip
                if (type == null)
                {
                    continue;
                }
                
                // Activator.CreateInstance needs a parameterless constructor, and the cast throws
                // if the resolved type does not derive from AContextMenuComponentProxy.
                AContextMenuComponentProxy proxy = (AContextMenuComponentProxy) Activator.CreateInstance(type);
                proxy.Init(this, transform as RectTransform);
                componentProxies[i] = proxy;
            }
        }

        public override void Show()
        {
            // Subscribed only between Show and Hide, so the back button closes the menu only while
            // this panel is shown.
            BackButtonService.ContextPressed += OnBackButtonPressed;
            
            // Shows again whatever still holds a position; after the menu was closed the map is
            // empty and nothing is shown here.
            foreach (AContextMenuComponentProxy componentProxy in activeComponentProxies.Values)
            {
                componentProxy.Show();
            }
            
            CheckFooterVisibility();
        }

        public override void Hide()
        {
            BackButtonService.ContextPressed -= OnBackButtonPressed;
            
            foreach (AContextMenuComponentProxy componentProxy in activeComponentProxies.Values)
            {
                componentProxy.Hide();
            }
        }

        public override void Unload()
        {
            ContextMenuService.ContextMenuClosed -= OnContextMenuClosed;
            FreespaceClickArea.onClick.RemoveListener(OnFreespaceClicked);

            foreach (AContextMenuComponentProxy componentProxy in componentProxies)
            {
                // Null entries come from type names that did not resolve.
                componentProxy?.Dispose();
            }
        }

        protected override void PropertiesUpdated(ContextMenuProperties newProperties)
        {
            // Walks the proxies in config order, so when two passing proxies share a position the
            // one listed first takes it. Proxies that now fail CheckDisplay are not hidden or
            // removed here.
            foreach (AContextMenuComponentProxy componentProxy in componentProxies)
            {
                if (componentProxy != null && componentProxy.CheckDisplay())
                {
                    //already displayed
                    if (activeComponentProxies.TryGetValue(componentProxy.ContextMenuPosition, out _))
                    {
                        continue;
                    }
                    
                    activeComponentProxies.Add(componentProxy.ContextMenuPosition, componentProxy);
                    componentProxy.Show();
                }
            }
            
            CheckFooterVisibility();
        }

        public void RequestDisplay(ContextMenuPosition position, AContextMenuComponentProxy proxy)
        {
            // Requests made while the panel is hidden are dropped, not kept for the next Show.
            if (!IsVisible)
            {
                return;
            }
            
            //only one component per position allowed -> overwrite
            if (activeComponentProxies.TryGetValue(position, out AContextMenuComponentProxy previousProxy))
            {
                // The previous occupant is hidden before being replaced; if it is the same proxy,
                // it is hidden and then shown again.
                previousProxy.Hide();
                activeComponentProxies[position] = proxy;
            }
            else
            {
                activeComponentProxies.Add(position, proxy);
            }

            proxy.Show();
            
            CheckFooterVisibility();
        }

        public void HideDisplay(AContextMenuComponentProxy proxy)
        {
            proxy.Hide();
            
            // Removes by the proxy's own position, but only while that slot still holds this proxy;
            // a different proxy that has since taken the slot stays active.
            if (activeComponentProxies.TryGetValue(proxy.ContextMenuPosition, out AContextMenuComponentProxy activeProxy) &&
                activeProxy == proxy)
            {
                activeComponentProxies.Remove(proxy.ContextMenuPosition);
            }

            CheckFooterVisibility();
        }
        
        private void CheckFooterVisibility()
        {
            // The divider sits between the two bottom slots, so it needs both BottomMiddle and
            // BottomRight.
            if (activeComponentProxies.ContainsKey(ContextMenuPosition.BottomMiddle) &&
                activeComponentProxies.ContainsKey(ContextMenuPosition.BottomRight))
            {
                divider.SetActive(true);
            }
            else
            {
                divider.SetActive(false);
            }

            // Example: with only BottomMiddle held, the background is on, leftDeco off, rightDeco
            // on and the divider off; with only BottomMiddleAndRight held, both decos are hidden.
            // When no bottom position is held, only the background is switched off and the decos
            // keep their last state.
            if (activeComponentProxies.ContainsKey(ContextMenuPosition.BottomRight) ||
                activeComponentProxies.ContainsKey(ContextMenuPosition.BottomMiddle) ||
                activeComponentProxies.ContainsKey(ContextMenuPosition.BottomMiddleAndRight))
            {
                footerBackground.SetActive(true);
                
                if (activeComponentProxies.ContainsKey(ContextMenuPosition.BottomRight) ||
                    activeComponentProxies.ContainsKey(ContextMenuPosition.BottomMiddleAndRight))
                {
                    rightDeco.SetActive(false);
                }
                else
                {
                    rightDeco.SetActive(true);
                }
                
                if (activeComponentProxies.ContainsKey(ContextMenuPosition.BottomMiddle) ||
                    activeComponentProxies.ContainsKey(ContextMenuPosition.BottomMiddleAndRight))
                {
                    leftDeco.SetActive(false);
                }
                else
                {
                    leftDeco.SetActive(true);
                }
            }
            else
            {
                footerBackground.SetActive(false);
            }
        }
        
        /// <summary>
        /// Proxies leave the map without Hide being called on them here.
        /// </summary>
        private void OnContextMenuClosed()
        {
            TooltipService.HideInfoBox(0f);
            
            //remove all still active components
            activeComponentProxies.Clear();
        }

        /// <summary>
        /// A click on FreespaceClickArea closes the whole menu through the service rather than
        /// hiding this panel directly.
        /// </summary>
        private static void OnFreespaceClicked()
        {
            ContextMenuService.CloseContextMenu();
        }
        
        private static void OnBackButtonPressed()
        {
            ContextMenuService.CloseContextMenu();
        }
    }
}
