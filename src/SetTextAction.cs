/*
 * Sets the agent's text to the localized key, or to the raw key while localization is not yet
 * initialized.
 */
using Core.Localization;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using TMPro;

namespace PELSALIA.AoK
{
    [Category("UI")]
    public class SetTextAction : ActionTask<TMP_Text>
    {
        public BBParameter<string> LocalizationKey;

        protected override void OnExecute()
        {
            agent.text = Localize.IsInitialized ? Localize.Text(LocalizationKey.value) : LocalizationKey.value;
            EndAction(true);
        }
    }
}
