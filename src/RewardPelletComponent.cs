/*
 * Drives a pooled reward pellet: an icon, an optional plus icon and an amount text that drop, fade
 * and fly up. Setup hides the graphics, starts sprite loads and counts their completions in
 * OnLoadReady. After two completions it fires the caller's callback, and the caller is then
 * expected to call PlayAnimation with the timing held in a RewardPelletAnimation. PlayAnimation
 * builds a DOTween sequence placed by absolute delays and keeps it, so CompleteAnimation can jump
 * ahead. Starting the fly plays a sound, shortens and fades the trail, and restores the trail
 * settings afterwards.
 */
using Core.Localization;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{

/// <summary>
/// Timing and shape values set in the inspector for one pellet animation and exposed read-only.
/// Every delay is an absolute time in the sequence built by PlayAnimation, not an offset from
/// another step.
/// </summary>
[Serializable]
public struct RewardPelletAnimation
{
    [SerializeField] [Tooltip("The scale before the drop")]  private Vector3 normalScale;
    [SerializeField] [Tooltip("The scale after the drop")] private Vector3 maxScale;

    [Header("Drop")]
    [SerializeField] [Tooltip("Time when drop starts")] private float dropDelay;
    [SerializeField] [Tooltip("The duration how long the drop behaves")] private float dropDuration;
    [SerializeField] [Tooltip("The force of the jump")] private float jumpPower;
    [SerializeField] [Tooltip("The number of jumps")] private int jumpAmount;
    /// <summary>
    /// Per-axis bounds for Random.Range in the controller's GetRandomOffset. The controller then
    /// flips the signs by a rotating direction.
    /// </summary>
    [SerializeField] [Tooltip("the minimum distance from start of the drop to the end of the drop")] private Vector2 minRandomJump;
    [SerializeField] [Tooltip("the maximum distance from start of the drop to the end of the drop")] private Vector2 maxRandomJump;

    [Header("Move")]
    [SerializeField] [Tooltip("The minimum value of the reward alpha pellet after drop")] private float fadeMin;
    [SerializeField] [Tooltip("The maximum value of the reward alpha pellet after drop ")] private float fadeMax;
    [SerializeField] [Tooltip("The duration of the visible alpha fade after drop")] private float fadeInDuration;
    [SerializeField] [Tooltip("The duration of the invisible alpha fade after drop")] private float fadeOutDuration;
    [SerializeField] [Tooltip("Time when the visible alpha fade starts")] private float fadeInDelay;
    [SerializeField] [Tooltip("Time when the invisible alpha fade starts")] private float fadeOutDelay;
    [SerializeField] [Tooltip("The time when the fly starts")] private float flyDelay;
    [SerializeField] [Tooltip("The duration of the fly")] private float flyDuration;
    [SerializeField] [Tooltip("The height of the flight")] private float flyHeight;
    /// <summary>
    /// The sequence time that CompleteAnimation jumps to when a dialog closes. It only moves the
    /// tween forward.
    /// </summary>
    [SerializeField] [Tooltip("Jump to the time of the animation")] private float skipAnimation;
    /// <summary>
    /// Width and height of the rect the controller uses to keep pellets from landing on each other.
    /// </summary>
    [SerializeField] [Tooltip("Check the overlaps size with other pellets")] private Vector2 overlapsSize;

    public float DropDelay { get { return dropDelay; } }
    public float FadeMin { get { return fadeMin; } }
    public float FadeMax { get { return fadeMax; } }
    public float FadeInDuration { get { return fadeInDuration; } }
    public float FadeOutDuration { get { return fadeOutDuration; } }
    public float FadeInDelay { get { return fadeInDelay; } }
    public float FadeOutDelay { get { return fadeOutDelay; } }
    public float DropDuration { get { return dropDuration; } }
    public float FlyDelay { get { return flyDelay; } }
    public float FlyDuration { get { return flyDuration; } }
    public float FlyHeight { get { return flyHeight; } }
    public float JumpPower { get { return jumpPower; } }
    public int JumpAmount { get { return jumpAmount; } }
    public Vector3 NormalScale { get { return normalScale; } }
    public Vector3 MaxScale { get { return maxScale; } }
    public Vector2 MinRandomJump { get { return minRandomJump; } }
    public Vector2 MaxRandomJump { get { return maxRandomJump; } }
    public float SkipAnimation { get { return skipAnimation; } }
    public Vector2 OverlapsSize { get { return overlapsSize; } }
}

/// <summary>
/// A poolable pellet whose use runs Setup, then PlayAnimation, then return to its pool from the
/// controller's OnComplete.
/// </summary>
public class RewardPelletComponent : AGameObjectPoolable
{
    [SerializeField] private Image image;
    [SerializeField] private Image plusImage;
    [SerializeField] private TMP_Text text;
    /// <summary>
    /// Localized format for positive amounts; the localized number is passed to it as an argument.
    /// </summary>
    [SerializeField] [LocalizedString] private string valueTextID;

    [Header("Trail values")]
    [SerializeField] private TrailRenderer trailRenderer = default;
    [SerializeField] private float trailFlyAwayVisibleTime = default;
    [SerializeField] private float trailFadeOutDuration = default;

    /// <summary>
    /// Target rect recorded in PlayAnimation and read by the controller's overlap check for later
    /// pellets.
    /// </summary>
    public Rect Rect { get; private set; }
    /// <summary>
    /// Null or empty for world pellets. Otherwise it is compared with the asset id of a closing
    /// dialog.
    /// </summary>
    public string Identifier { get; private set; }

    /// <summary>
    /// Property id of the trail material's alpha float, tweened to zero during the fly.
    /// </summary>
    private readonly int materialAlpha = Shader.PropertyToID("_Alpha");
    
    private RectTransform rectTransform;
    private Tween tween;
    private float timeStamp;
    private float trailStartVisibleTime;
    
    private Action callbackMethod;

    /// <summary>
    /// Setup waits for two completions: the main sprite load and the plus-icon branch.
    /// </summary>
    private const int totalNumAsyncCalls = 2;
    private int currentNumAsyncCalls;
    
    public void Setup(string assetName, long amount, string identifier, bool plusIcon, Action complete)
    {
        if (trailRenderer != null)
        {
            trailRenderer.Clear();
            // The trail shows only when the animation setting is on. Its default time is saved so
            // RevertTrailRendererValues can restore it after the fly shortens it.
            trailRenderer.gameObject.SetActive(SettingsService.GetSetting(GameSettings.SettingsAnimations));
            trailStartVisibleTime = trailRenderer.time;
        }
		
        Identifier = identifier;

        callbackMethod = complete;
        // Reset because a pooled pellet would otherwise carry the count from its earlier use.
        currentNumAsyncCalls = 0;
        
        if (text != null)
        {
            var textColor = text.color;
            textColor.a = 0f;
            text.color = textColor;
            // Worked cases: 0 gives empty text, -5 gives only the localized number, and 5 goes
            // through valueTextID with the localized number as its argument. The text starts
            // transparent and the sequence fades it in.
            text.text = amount == 0 ? string.Empty : (amount < 0 ? Localize.Number(amount) : Localize.Text(valueTextID, Localize.Number(amount)));
        }


        if (image != null)
        {
            var imageColor = image.color;
            imageColor.a = 0f;
            image.color = imageColor;
            // OnLoadReady is passed as both callbacks, so a successful or failed load counts once
            // toward the completion.
            SpriteService.ApplySprite(assetName, ref image, true, OnLoadReady, OnLoadReady);
        }
        if (plusImage != null)
        {
            var imageColor = plusImage.color;
            imageColor.a = 0f;
            plusImage.color = imageColor;
            // Each branch calls OnLoadReady once, so the plus image is the second completion
            // whether or not a sprite is needed.
            if (plusIcon)
            {
                if (plusImage.sprite == null)
                {
                    // A sprite is loaded only when none is assigned; a reused pellet keeps its
                    // earlier plus sprite and reports at once.
                    SpriteService.ApplySprite("PlusResearchIcn", ref plusImage, true, () =>
                    {
                        OnLoadReady();
                        plusImage.enabled = true;
                    }, OnLoadReady);
                }
                else
                {
                    plusImage.enabled = true;
                    OnLoadReady();
                }
            }
            else
            {
                OnLoadReady();
                plusImage.enabled = false;
            }
        }

    }
    
    /// <summary>
    /// With totalNumAsyncCalls at 2, the first call sets the counter to 1 and the second sets it to
    /// 2 and dispatches the stored callback.
    /// </summary>
    private void OnLoadReady()
    {
        currentNumAsyncCalls++;
        if (currentNumAsyncCalls >= totalNumAsyncCalls)
        {
            callbackMethod.Dispatch();
        }
    }

    public Tween PlayAnimation(RewardPelletAnimation rewardPelletAnimation,  Rect rect)
    {
        if (trailRenderer != null)
        {
            trailRenderer.Clear();
        }
        
        timeStamp = TimeUtil.RealTimeSinceStartup + timeStamp;
        // Sizes the image to the sprite loaded during Setup.
        image.SetNativeSize();
        transform.localScale = rewardPelletAnimation.NormalScale;
        Rect = rect;
        
        // Keeps the current z while x and y take the target rect's position. The jump uses the
        // result as a local position.
        var newPosition = RectTransform.position;
        newPosition.x = rect.position.x;
        newPosition.y = rect.position.y;
        
        // Inserts sit at absolute times. Example: with DropDelay 0.2 and DropDuration 0.5, the
        // fade, jump and scale all run from 0.2 to 0.7, while the text waits for FadeInDelay.
        var sequence = DOTween.Sequence();
        
        sequence.Insert(rewardPelletAnimation.DropDelay, image.DOFade(rewardPelletAnimation.FadeMax, rewardPelletAnimation.DropDuration));
        sequence.Insert(rewardPelletAnimation.DropDelay, plusImage.DOFade(rewardPelletAnimation.FadeMax, rewardPelletAnimation.DropDuration));
        sequence.Insert(rewardPelletAnimation.DropDelay, transform.DOLocalJump(newPosition, rewardPelletAnimation.JumpPower, rewardPelletAnimation.JumpAmount, rewardPelletAnimation.DropDuration).OnStart(DropSound));
        sequence.Insert(rewardPelletAnimation.DropDelay, transform.DOScale(rewardPelletAnimation.MaxScale, rewardPelletAnimation.DropDuration));
        sequence.Insert(rewardPelletAnimation.FadeInDelay, text.DOFade(rewardPelletAnimation.FadeMax, rewardPelletAnimation.FadeInDuration));
        sequence.Insert(rewardPelletAnimation.FadeOutDelay, image.DOFade(rewardPelletAnimation.FadeMin, rewardPelletAnimation.FadeOutDuration));
        sequence.Insert(rewardPelletAnimation.FadeOutDelay, plusImage.DOFade(rewardPelletAnimation.FadeMin, rewardPelletAnimation.FadeOutDuration));
        sequence.Insert(rewardPelletAnimation.FadeOutDelay, text.DOFade(rewardPelletAnimation.FadeMin, rewardPelletAnimation.FadeOutDuration));
        // The fly raises the anchored y to the target y plus FlyHeight, and its start triggers
        // FlySound.
        sequence.Insert(rewardPelletAnimation.FlyDelay, RectTransform.DOAnchorPosY(newPosition.y + rewardPelletAnimation.FlyHeight, rewardPelletAnimation.FlyDuration).OnStart(FlySound));
        // Forces the rect transform to update every frame so the layout follows the tweened
        // values.
        sequence.OnUpdate(((RectTransform)transform).ForceUpdateRectTransforms);

        // Kept for IsPlaying and CompleteAnimation.
        return tween = sequence;
    }

    private static void DropSound()
    {
        AudioService.PlayInteractionSound(InteractionSoundType.PelletDrop);
    }

    private void FlySound()
    {
        AudioService.PlayInteractionSound(InteractionSoundType.PelletFly);
        
        // The trail shortens to trailFlyAwayVisibleTime while its material alpha tweens to zero
        // over trailFadeOutDuration. On completion, RevertTrailRendererValues restores the time
        // saved in Setup and sets the alpha back to 1.
        if (trailRenderer != null && SettingsService.GetSetting(GameSettings.SettingsAnimations))
        {
            trailRenderer.time = trailFlyAwayVisibleTime;
            var startAlpha = trailRenderer.material.GetFloat(materialAlpha);
            
            DOTween.To((value) => { trailRenderer.material.SetFloat(materialAlpha, value); }, startAlpha, 0, trailFadeOutDuration)
                .OnComplete(RevertTrailRendererValues);
        }
    }
    
    private void RevertTrailRendererValues()
    {
        if (trailRenderer != null && SettingsService.GetSetting(GameSettings.SettingsAnimations))
        {
            trailRenderer.Clear();
            trailRenderer.time = trailStartVisibleTime;
            trailRenderer.material.SetFloat(materialAlpha, 1);            
        }
    }

    /// <summary>
    /// Casts transform on first use and caches the result. The cast throws if the object has no
    /// RectTransform.
    /// </summary>
    public RectTransform RectTransform
    {
        get
        {
            if (rectTransform == null)
            {
                rectTransform = (RectTransform)transform;
            }
            return rectTransform;
        }
    }

    /// <summary>
    /// Only jumps forward. Example: at position 0.4 with time 1.5 it goes to 1.5 and keeps playing;
    /// at position 2 nothing changes.
    /// </summary>
    public void CompleteAnimation(float time)
    {
        if (IsPlaying && tween.fullPosition < time)
        {
            tween.Goto(time, true);
        }
    }

    private bool IsPlaying => tween != null && tween.IsPlaying();
}

}
