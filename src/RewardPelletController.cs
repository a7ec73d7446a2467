/*
 * Turns pellet drop events into pooled pellets. A drop with no identifier goes to the world
 * canvas, and one with an identifier goes to the screen canvas. Each pellet is positioned and set
 * up. Once its sprites are ready, it gets a random target that doesn't overlap other active
 * pellets, plays its animation and goes back to its pool on completion. Closing dialogs
 * fast-forward screen pellets, and finished level loads reassign the canvas cameras. OnEnable and
 * OnDisable pair every subscription.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{

public class RewardPelletController : MonoBehaviour
{
    [SerializeField] private Canvas worldCanvas;
    [SerializeField] private Canvas screenCanvas;
    [SerializeField] private RewardPelletPool worldPool;
    [SerializeField] private RewardPelletPool screenPool;
    [SerializeField] private RewardPelletAnimation worldAnimation;
    [SerializeField] private RewardPelletAnimation screenAnimation;

    /// <summary>
    /// Cycles 0 to 3 so that successive offsets fall into rotating quadrants.
    /// </summary>
    private int dropDirection;

    public void OnEnable()
    {
        // Stored as the single RewardPelletController; a second registration only logs a warning.
        SceneInfoService.Register(this);

        UIService.DialogClosed += OnDialogClosed;
        UIService.AllDialogClosed += OnDialogsClosed;
        RewardPelletsService.PelletDroped += OnDropPelletBegin;
        LoadingService.SceneLoadingCompleted += OnLevelLoaded;
    }
  
    public void OnDisable()
    {
        SceneInfoService.Remove<RewardPelletController>();

        UIService.DialogClosed -= OnDialogClosed;
        UIService.AllDialogClosed -= OnDialogsClosed;
        RewardPelletsService.PelletDroped -= OnDropPelletBegin;
        LoadingService.SceneLoadingCompleted -= OnLevelLoaded;
    }

    private void OnLevelLoaded(SceneType scene)
    {
        worldCanvas.worldCamera = CameraService.MainCamera.Camera;
        screenCanvas.worldCamera = CameraService.UICamera.Camera;   
    }

    private void OnDropPelletBegin(string assetName, long amount, Vector3 position, string identifier, bool plusIcon)
    {
        // An empty identifier means a world pellet, which takes the position as a world position.
        // Screen pellets use it as the anchored position.
        if(string.IsNullOrEmpty(identifier) )
        {
            var worldPellet = worldPool.GetElementFromPool();
            if (worldPellet != null)
            {
                worldPellet.RectTransform.position = position;
                // Forces the update so the localPosition read in OnPelletDropStart sees the new
                // placement.
                worldPellet.RectTransform.ForceUpdateRectTransforms();
                // The animation starts only from the Setup callback, after the sprites are ready.
                worldPellet.Setup(assetName, amount, identifier, plusIcon, () =>
                {
                    OnPelletDropStart(worldPellet, worldAnimation, worldPool);
                });
            }
        }
        else
        {
            var screenPellet = screenPool.GetElementFromPool();
            if (screenPellet != null)
            {
                screenPellet.RectTransform.anchoredPosition = position;
				screenPellet.RectTransform.ForceUpdateRectTransforms();
                screenPellet.Setup(assetName, amount, identifier, plusIcon, () =>
                {
                    OnPelletDropStart(screenPellet, screenAnimation, screenPool);
                });
            }
        }
    }

    private void OnPelletDropStart(RewardPelletComponent component, RewardPelletAnimation rewardPelletAnimation, RewardPelletPool pool)
    {
        var randomPosition = component.RectTransform.localPosition;
        var randomOffset = GetRandomOffset(rewardPelletAnimation);
        var randomX = randomPosition.x + randomOffset.x;
        var randomy = randomPosition.y + randomOffset.y;
        var ownRect = new Rect(new Vector2(randomX, randomy), rewardPelletAnimation.OverlapsSize);

        // Each retry adds a half-sized offset to the current rect until no other active pellet's
        // Rect overlaps it. Each retry also advances dropDirection.
        while (IsPelletOverlaps(component, pool.ActivePellets, ownRect))
        {
            randomOffset = GetRandomOffset(rewardPelletAnimation) / 2;
            ownRect.position += randomOffset;
        }

        component.PlayAnimation(rewardPelletAnimation, ownRect).OnComplete(() => { OnDropPelletEnd(component); });
    }

    private Vector2 GetRandomOffset(RewardPelletAnimation rewardPelletAnimation)
    {
        var randomXOffset = Random.Range(rewardPelletAnimation.MinRandomJump.x, rewardPelletAnimation.MaxRandomJump.x);
        var randomYOffset = Random.Range(rewardPelletAnimation.MinRandomJump.y, rewardPelletAnimation.MaxRandomJump.y);
        
        // Example: a draw of (15, 8) becomes (-15, -8) for direction 0, (15, -8) for 1, (-15, 8)
        // for 2 and stays (15, 8) for 3.
        switch(dropDirection)
        {
            case 0:
                randomXOffset *= -1; randomYOffset *= -1;
                break;
            case 1:
                randomYOffset *= -1;
                break;
            case 2:
                randomXOffset *= -1;
                break;
            case 3:
                break;
        }
        dropDirection++;
        if (dropDirection == 4) dropDirection = 0;

        return new Vector2(randomXOffset, randomYOffset);
    }

    /// <summary>
    /// Compares against each active pellet's Rect from its PlayAnimation call and skips the pellet
    /// being placed.
    /// </summary>
    private static bool IsPelletOverlaps(Object component, IReadOnlyList<RewardPelletComponent> pellets, Rect own)
    {
        for (var i = 0; i < pellets.Count; i++)
        {
            var pellet = pellets[i];
            var rect = pellet.RectTransform.rect;
            rect.width = own.width;
            rect.height = own.height;
            if(component != pellet)
            {
                if (own.Overlaps(pellet.Rect))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The pool is chosen by Identifier, matching the choice made in OnDropPelletBegin.
    /// </summary>
    private void OnDropPelletEnd(RewardPelletComponent pellet)
    {
        if (pellet != null)
        {
            if (string.IsNullOrEmpty(pellet.Identifier))
            {
                worldPool.ReturnToPool(pellet);
            }
            else
            {
                screenPool.ReturnToPool(pellet);
            }
        }
    }

    /// <summary>
    /// Only screen pellets whose identifier equals the closed dialog's AssetId jump to
    /// SkipAnimation.
    /// </summary>
    private void OnDialogClosed(ScreenIdentifier identifier)
    {
        for (var i = 0; i < screenPool.ActivePellets.Count; i++)
        {
            var pellet = screenPool.ActivePellets[i];
            if(pellet.Identifier == identifier.AssetId)
            {
                pellet.CompleteAnimation(screenAnimation.SkipAnimation);
            }
        }
    }

    /// <summary>
    /// Every active screen pellet jumps to SkipAnimation; world pellets are left alone.
    /// </summary>
    private void OnDialogsClosed()
    {
        for (var i = 0; i < screenPool.ActivePellets.Count; i++)
        {
            var pellet = screenPool.ActivePellets[i];
            pellet.CompleteAnimation(screenAnimation.SkipAnimation);
        }
    }
}

}
