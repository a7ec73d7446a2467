using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Concrete Panel View for the Loading Panel. -> <see cref="APanelView"/>
    /// </summary>
    public class LoadingPanel : APanelView<LoadingPanelProperties>
    {
        [SerializeField]
        private CanvasGroup fadeContainer;
        
        private Tween tween;
        
        [SerializeField]
        private Image backgroundImage;
        
        private readonly int topHash = Shader.PropertyToID("_Color2");
        private readonly int bottomHash = Shader.PropertyToID("_Color");

        /// <summary>
        /// Constructor for the Panel class
        /// </summary>
        public LoadingPanel() : base()
        {
        }

        /// <summary>
        /// Is called when the ui system are loading the panel.
        /// </summary>
        public override void Load()
        {
            fadeContainer.alpha = 0;
        }

        /// <summary>
        /// Is called when the ui system are showing the panel.
        /// </summary>
        public override void Show()
        {
        }

        /// <summary>
        /// Is called when the ui system are hiding the panel.
        /// </summary>
        public override void Hide()
        {
        }

        /// <summary>
        /// Is called when the ui system are unloading the panel.
        /// </summary>
        public override void Unload()
        {
        }

        /// <summary>
        /// Is called when the <see cref="IUIProperties"/> has changed.
        /// </summary>
        /// <param name="newProperties">Is the new properties object with the new properties data.</param>
        protected override void PropertiesUpdated(LoadingPanelProperties newProperties)
        {
            // Killing an earlier fade-in with completion makes its OnComplete fire, so its
            // LoadingPromise is resolved. An earlier fade-out is killed without completing, since
            // its resolved promise would close the panel this new fade runs on.
            if(tween != null && tween.IsPlaying())
                tween.Kill(oldProperties.EndValue > oldProperties.StartValue);
            // The container takes the start alpha at once, so a new fade always begins from
            // StartValue rather than from wherever an earlier fade stopped.
            fadeContainer.alpha = newProperties.StartValue;

            // Setting colours on the material affects every image sharing that material, not only
            // this background.
            backgroundImage.material.SetColor(topHash, newProperties.TopColor);
            backgroundImage.material.SetColor(bottomHash, newProperties.BottomColor);
            // LoadingPromise is resolved only when the fade finishes; a null promise here would
            // fail when the tween completes.
            tween = fadeContainer.DOFade(newProperties.EndValue, newProperties.FadeDuration).OnComplete(newProperties.LoadingPromise.Resolve);
        }
    }

    /// <summary>
    /// Property set for the Loading Panel View.
    /// </summary>
    public class LoadingPanelProperties : IUIProperties
    {
        public float StartValue { get; set; }
        
        public float EndValue { get; set; }
        public float FadeDuration { get; set; }
        public Promise LoadingPromise { get; set; }
        
        public Color TopColor { get; set; }
        public Color BottomColor { get; set; }
    }
}
