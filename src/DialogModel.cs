/*
 * Tracks dialogs in two static lists shared by all callers: a waiting list and the visible list.
 * Open first looks for an entry with the same ScreenId in either list and only swaps its
 * Properties. Otherwise, Enqueue dialogs wait while anything is visible and Foreground dialogs
 * become visible at once. Each change to the visible list's membership is announced through
 * VisualStackChanged with an array snapshot. Property changes to a visible dialog raise
 * PropertiesUpdated instead. After Close, a waiting dialog is promoted only once no dialog is left
 * visible.
 */
using System.Collections.Generic;
using System;

namespace PELSALIA.AoK
{
    public class DialogData
    {
        /// <summary>
        /// ScreenId is the key that Open, Close and property updates use to match entries, compared
        /// with ==.
        /// </summary>
        public ScreenIdentifier     ScreenId;
        public DialogPriority       Prio;
        public IUIProperties        Properties;
        public string               DefinitionOverwrite;
    }
	
	
    public static class DialogModel
    {
        /// <summary>
        /// Dialogs waiting to be shown; Enqueue-priority dialogs land here while anything is
        /// visible.
        /// </summary>
        private static readonly List<DialogData>    scheduled   = new List<DialogData>();
        /// <summary>
        /// Dialogs currently shown; CloseCurrent treats the entry at index 0 as the current one.
        /// </summary>
        private static readonly List<DialogData>    visualStack = new List<DialogData>();

        public static event Action<DialogData[]>    VisualStackChanged;
        public static event Action<DialogData>      PropertiesUpdated;

        public static bool                          FullScreenDialogVisible { get; set; }
        public static ScreenIdentifier              FullScreenScreenIdentifier { get; set; }

        /// <summary>
        /// When the ScreenId is already present in either list, only its Properties change and Prio
        /// is ignored, so the entry keeps its place in whichever list holds it.
        /// </summary>
        public static void Open(DialogData data)
        {
            if (UpdateProperties(data))
                return; // nothing to do
            switch (data.Prio)
            {
                case DialogPriority.Enqueue:
                    EnqueueDialog(data);
                    break;
                case DialogPriority.Foreground:
                    ForegroundDialog(data);
                    break;
                // Any DialogPriority other than Enqueue or Foreground throws
                // NotSupportedException.
                default:
                    throw new NotSupportedException(data.Prio + " is not supported currently!");
            }
        }

        /// <summary>
        /// Removes only the first match, searching the waiting list before the visible list; an
        /// unknown id changes nothing before DequeueNext runs.
        /// </summary>
        public static void Close(ScreenIdentifier screenId)
        {
            int index;
            switch (InternalContaints(screenId, out index))
            {
                case DialogState.Scheduled:
                    scheduled.RemoveAt(index);
                    break;
                case DialogState.Visible:
                    visualStack.RemoveAt(index);
                    // ToArray hands listeners a copy, so they get a snapshot and cannot alter the
                    // list.
                    VisualStackChanged.Dispatch(visualStack.ToArray());
                    break;
                case DialogState.None:
                    //do nothing
                    break;
            }
            DequeueNext();
        }

        /// <summary>
        /// Unlike Close, this promotes a waiting dialog even when other dialogs stay visible; with
        /// nothing visible it leaves the waiting list untouched and raises no event.
        /// </summary>
        public static void CloseCurrent()
        {
            if (visualStack.Count > 0)
            {
                visualStack.RemoveAt(0);
                if (scheduled.Count > 0)
                    visualStack.Push(scheduled.Dequeue());
                VisualStackChanged.Dispatch(visualStack.ToArray());
            }
        }
        
        /// <summary>
        /// Waiting dialogs are dropped without any event; the visible list's listeners get an empty
        /// array.
        /// </summary>
        public static void CloseAll()
        {
            int count   = visualStack.Count;
            scheduled.Clear();
            visualStack.Clear();
            // since we have a null check in on the ui side, we don't need to check wether count is the same
            if (count > 0)
            {
                VisualStackChanged.Dispatch(new DialogData[0]);
            }
        }

        
        /// <summary>
        /// Returns true at the first ScreenId match, waiting list first; Prio and
        /// DefinitionOverwrite of the stored entry stay as they were. Only a match in the visible
        /// list raises PropertiesUpdated, passing the stored entry.
        /// </summary>
        private static bool UpdateProperties(DialogData data)
        {
            for (int i = 0; i < scheduled.Count; i++)
            {
                if (scheduled[i].ScreenId == data.ScreenId)
                {
                    scheduled[i].Properties = data.Properties;
                    return true;
                }
            }
            for (int i = 0; i < visualStack.Count; i++)
            {
                if (visualStack[i].ScreenId == data.ScreenId)
                {
                    visualStack[i].Properties = data.Properties;
                    PropertiesUpdated.Dispatch(visualStack[i]);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With at least one dialog visible the new one waits; otherwise it is shown immediately.
        /// </summary>
        private static void EnqueueDialog(DialogData data)
        {
            if (visualStack.Count > 0)
            {
                scheduled.Enqueue(data);
            }
            else
            {
                visualStack.Push(data);
                VisualStackChanged.Dispatch(visualStack.ToArray());
            }
        }

        private static void ForegroundDialog(DialogData data)
        {
            visualStack.Push(data);
            VisualStackChanged.Dispatch(visualStack.ToArray());
        }


        /// <summary>
        /// Reports which list holds screenId and its index there, waiting list first; index is -1
        /// when neither list contains it.
        /// </summary>
        private static DialogState InternalContaints(ScreenIdentifier screenId, out int index)
        {
            for (int i = 0, count = scheduled.Count; i < count; i++)
            {
                if (scheduled[i].ScreenId == screenId)
                {
                    index = i;
                    return DialogState.Scheduled;
                }
            }

            for (int i = 0, count = visualStack.Count; i < count; i++)
            {
                if (visualStack[i].ScreenId == screenId)
                {
                    index = i;
                    return DialogState.Visible;
                }
            }

            index = -1;
            return DialogState.None;
        }

        /// <summary>
        /// Promotes one waiting dialog, and only when the visible list is empty.
        /// </summary>
        private static void DequeueNext()
        {
            if (visualStack.Count == 0 && scheduled.Count > 0)
            {
                DialogData data = scheduled.Dequeue();
                visualStack.Push(data);
                VisualStackChanged.Dispatch(visualStack.ToArray());
            }
        }
    }
}
