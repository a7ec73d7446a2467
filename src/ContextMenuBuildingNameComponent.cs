/*
 * Shows the clicked object's name and a subline in the context menu header, where the subline is a
 * level, a happiness value or raw text. Show fills both texts once from the clicked object and
 * subscribes to clicked-building changes; Hide unsubscribes and hides the subline.
 */
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK {
    public class ContextMenuBuildingNameComponent : AContextMenuComponent {
        private const string componentName = "BuildingName";

        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI levelText;

        [SerializeField, LocalizedString] private string levelTextId;
        [SerializeField, LocalizedString] private string happinessTextId;

        public override void Init() { }

        public override void Dispose() { }

        public override string ToString() => componentName;

        public override void Show() {
            // Objects that do not carry a name leave both texts as they were.
            IContextMenuObject clickedObject = ContextMenuService.GetClickedBuilding();
            if (clickedObject is IContextMenuNamedObject namedObject) {
                ShowName(namedObject);
            }

            ContextMenuService.ClickedBuildingChanged += OnClickedBuildingChanged;

            base.Show();
        }

        public override void Hide() {
            ContextMenuService.ClickedBuildingChanged -= OnClickedBuildingChanged;
            levelText.Enable(false);

            base.Hide();
        }

        private static void OnClickedBuildingChanged(IContextMenuObject obj) {
            IContextMenuObject clickedObject = ContextMenuService.GetClickedBuilding();
        }

        private void ShowName(IContextMenuNamedObject namedObject) {
            // When the name is off, its text is left unchanged and is only hidden further down.
            if (namedObject.IsNameActivated) {
                nameText.text = Localize.Text(namedObject.NameTextId);
            }

            if (namedObject.SublineMode != IContextMenuNamedObjectSublineMode.None) {
                // Level and Happiness insert the value into their localized templates; any other
                // mode except None shows the value as it is.
                if (namedObject.SublineMode == IContextMenuNamedObjectSublineMode.Level) {
                    levelText.text = Localize.Text(levelTextId, namedObject.SublineValue);
                }
                else if (namedObject.SublineMode == IContextMenuNamedObjectSublineMode.Happiness) {
                    levelText.text = Localize.Text(happinessTextId, namedObject.SublineValue);
                }
                else {
                    levelText.text = namedObject.SublineValue;
                }
            }

            // Visibility is set after the texts. The name follows IsNameActivated, and the subline
            // shows for every mode except None.
            nameText.Enable(namedObject.IsNameActivated);
            levelText.Enable(namedObject.SublineMode != IContextMenuNamedObjectSublineMode.None);
        }
    }
}
