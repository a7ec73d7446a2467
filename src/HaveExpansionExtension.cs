/*
 * Ignores a null expansion task. Otherwise it builds a ShowMeExpansion for the task's farm type
 * and runs it only when CanShowMe allows.
 */
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK {

    public static class HaveExpansionExtension {

        public static void ShowMe(this HaveExpansionTask task) {
            if (task == null) {
                return;
            }

            ShowMeExpansion showMeExpansion = new ShowMeExpansion(task.FarmType);
            if (showMeExpansion.CanShowMe()) {
                showMeExpansion.RunShowMe();
            }
        }
        
    }

}
