/*
 * Blocks user input while server commands are pending, and reports a lost connection when they
 * take too long. Pending commands are reference-counted per command id. The first lock fades in an
 * overlay after a delay and locks the main camera, every new lock restarts the timeout, and
 * removing the last lock cancels the timeout and fades the overlay out. The controller survives
 * scene loads and registers itself with SceneInfoService while enabled, which is how LockService
 * finds it.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using PELSALIA.AoK.Generated;
using Server.Commons;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class LockController : MonoBehaviour
    {
        /// <summary>
        /// Needs a CanvasGroup; its alpha is faded and the object toggled to show or hide the
        /// block.
        /// </summary>
        [SerializeField] private GameObject lockOverlay;

        /// <summary>
        /// Seconds from the most recent AddLock until TimeOutReached runs.
        /// </summary>
        [SerializeField] private int timeOutTime;

        /// <summary>
        /// Seconds before a requested block starts fading in, so locks released sooner never show
        /// the overlay.
        /// </summary>
        [SerializeField] private float lockOverlayDelay = 2;
        [SerializeField] private TMPro.TMP_Text debugText;
        [SerializeField] private GameObject lockControllerDialog;

        private CanvasGroup                lockCanvas;
        /// <summary>
        /// Command id to number of outstanding locks; an entry is removed when its count reaches
        /// zero.
        /// </summary>
        private readonly Dictionary<int, int> currentLocks = new Dictionary<int, int>();

        private void Awake()
        {
            DontDestroyOnLoad(this);
            lockCanvas = lockOverlay.GetComponent<CanvasGroup>();
        }

        private void OnEnable()
        {
            SceneInfoService.Register(this);
        }

        private void OnDisable()
        {
            SceneInfoService.Remove<LockController>();
        }

        /// <summary>
        /// A pending timeout doubles as the "input is blocked" flag: if one is pending it is only
        /// restarted, otherwise input is blocked first. For example, AddLock(5), AddLock(5),
        /// AddLock(7) block once and leave {5:2, 7:1}.
        /// </summary>
        public void AddLock(int commandId)
        {
            if (!currentLocks.ContainsKey(commandId))
            {
                currentLocks[commandId] = 1;
            }
            else
            {
                currentLocks[commandId]++;
            }

            if (IsInvoking("TimeOutReached"))
            {
                CancelInvoke("TimeOutReached");
            }
            else
            {
                BlockUserInput(true);
            }

            Invoke("TimeOutReached", timeOutTime);
            UpdateLockText();
        }

        /// <summary>
        /// Counts down the command's lock and drops the entry at zero; input is released only when
        /// no entry remains and the timeout is still pending. Continuing the example, RemoveLock(5)
        /// twice leaves {7:1}, and RemoveLock(7) unblocks. Unknown ids change nothing but the text.
        /// </summary>
        public void RemoveLock(int commandId)
        {
            if (currentLocks.TryGetValue(commandId, out int currentValue))
            {
                if (currentValue > 0)
                {
                    currentLocks[commandId]--;
                    // currentValue is the count before the decrement, so 1 means the entry has
                    // just reached zero.
                    if (currentValue == 1)
                    {
                        currentLocks.Remove(commandId);
                    }
                }

                if (currentLocks.Count==0 && IsInvoking("TimeOutReached"))
                {
                    CancelInvoke("TimeOutReached");
                    BlockUserInput(false);
                }
            }

            UpdateLockText();
        }

        /// <summary>
        /// Input is released but the locks stay. With no timeout pending any more, the next AddLock
        /// blocks again, and a later RemoveLock down to zero does not call BlockUserInput.
        /// </summary>
        private void TimeOutReached()
        {
            BlockUserInput(false);

            // Tells the dialog whether a login command was among the pending ones.
            bool onLogin = currentLocks.ContainsKey((int)CommandId.Login) || currentLocks.ContainsKey((int)CommandId.LoginZoneInfo);

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConnectionLostDialogIdentifier,
                                                  new ConnectionLostDialog.ConnectionLostProperties
                                                  {
                                                      TimeOutOnLogin = onLogin
                                                  },
                                                  DialogPriority.Foreground));
        }

        /// <summary>
        /// DOKill stops any running fade first, so a block still inside its delay is dropped before
        /// OnStart runs and the overlay never appears. Blocking fades to alpha 1 over 0.3 s after
        /// lockOverlayDelay, and activates the overlay and camera lock when the fade starts.
        /// Unblocking fades to 0 at once and deactivates them when the fade completes.
        /// </summary>
        private void BlockUserInput(bool shouldBlock)
        {
            lockCanvas.DOKill();
            lockCanvas.DOFade(shouldBlock ? 1 : 0, 0.3f)
                      .OnStart(() =>
                      {
                          if (shouldBlock)
                          {
                              lockOverlay.SetActive(true);

                              if (CameraService.MainCamera != null)
                              {
                                  CameraService.MainCamera.IsCameraLocked = true;
                              }
                          }
                      })
                      .OnComplete(() =>
                      {
                          if (!shouldBlock)
                          {
                              lockOverlay.SetActive(false);

                              if (CameraService.MainCamera != null)
                              {
                                  CameraService.MainCamera.IsCameraLocked = false;
                              }
                          }
                      }).SetDelay(shouldBlock ? lockOverlayDelay : 0);
        }
        
        /// <summary>
        /// Drops every count at once, and releases input if a timeout was pending.
        /// </summary>
        public void ClearLocks()
        {
            currentLocks.Clear();

            if (currentLocks.Count==0 && IsInvoking("TimeOutReached"))
            {
                CancelInvoke("TimeOutReached");
                BlockUserInput(false);
            }

            UpdateLockText();
        }
        
        public void ShowLockDialog()
        {
            lockControllerDialog.SetActive(true);
        }

        /// <summary>
        /// Refreshes the localized text from NetworkService.CurrentQueue plus one; it does not use
        /// the lock counts.
        /// </summary>
        private void UpdateLockText()
        {
            debugText.SetText(Core.Localization.Localize.Text("reconnect_desc", NetworkService.CurrentQueue + 1));
        }

        /// <summary>
        /// Formats the counts as id[count], pairs; for example, {5:2, 7:1} gives "5[2],7[1],".
        /// </summary>
        private string PrintAllLocks()
        {
            StringBuilder returnString = new StringBuilder();
            if (currentLocks != null)
            {
                foreach (KeyValuePair<int, int> keyValue in currentLocks)
                {
                    returnString.Append(keyValue.Key.ToString());
                    returnString.Append("[");
                    returnString.Append(keyValue.Value.ToString());
                    returnString.Append("],");
                }
            }

            return returnString.ToString();
        }
    }
}
