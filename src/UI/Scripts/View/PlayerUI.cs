/*
 * Draws the player's HUD: the health sprite, the energy and body-fluid bars, the ammo and medicine
 * counts, and marks that show which gun classes are carried and which one is equipped. Values are
 * pushed in through the Update methods; nothing is polled each frame. The weapon marks move by 20
 * units, either at once or through a coroutine. That coroutine remembers each mark's rest position
 * in markRestPositions, so repeated or interrupted moves end at consistent spots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerUI : MonoBehaviour
{
    [SerializeField] private Inventory inventory;
    [Space(10)]
    [SerializeField] private Canvas canvas;

    [Header("Weapon Panel")]
    [SerializeField] private TextMeshProUGUI clipBulletCountText;
    [SerializeField] private TextMeshProUGUI leftBulletCountText;
    [SerializeField] private TextMeshProUGUI medicineCountText;

    [Space(10)]
    [Header("Player Panel")]
    [SerializeField] private Sprite _75HpSprite;
    [SerializeField] private Sprite _50HpSprite;
    [SerializeField] private Sprite _25HpSprite;
    [SerializeField] private Sprite _0HpSprite;
    [SerializeField] private Sprite deadSprite;

    [SerializeField] private Image playerHpImage;
    [SerializeField] private RawImage energyImage;
    [SerializeField] private RawImage bodyFluidImage;

    [Space(10)]
    public Crosshair crosshair;

    [Space(10)]
    public UI_PickupDisplay pickupDisplay;
    public UI_MessageDisplay messageDisplay;

    [Space(10)]
    [SerializeField] private GameObject weaponPanelObj;
    [SerializeField] private GameObject playerPanelObj;

    [Space(10)]
    [SerializeField] private RectTransform mainWeaponMark;
    [SerializeField] private RectTransform secondaryWeaponMark;
    [SerializeField] private RectTransform specialWeaponMark;

    /// <summary>
    /// Shader property that both bar materials read; UpdatePlayerInfoPanel writes the fill fraction
    /// to it.
    /// </summary>
    const string shpropPercent = "_Percent";

    public static Action onOpen;
    public static Action onClose;

    private RectTransform crosshairRectTransform;
    /// <summary>
    /// Rest position of each mark, recorded the first time that mark animates; the shown position
    /// is the rest position plus 20 up.
    /// </summary>
    private Dictionary<RectTransform, Vector2> markRestPositions = new Dictionary<RectTransform, Vector2>();

    private void Awake()
    {
        crosshairRectTransform = crosshair.GetComponent<RectTransform>();
    }

    private void Update()
    {
        
    }

    public void SetActiveUI(bool active)
    {
        canvas.gameObject.SetActive(active);
    }

    /// <summary>
    /// -1 means leave that value unchanged, so callers can update a single bar by name, for example
    /// UpdatePlayerInfoPanel(hpPercent: 0.6f).
    /// </summary>
    public void UpdatePlayerInfoPanel(float energyPercent = -1f, float bodyFluidPercent = -1f, float hpPercent = -1f)
    {
        if (hpPercent != -1f)
        {
            // Bands include their upper bound: 0.6 falls in (0.5, 0.75] and shows _50HpSprite,
            // 0.25 shows _0HpSprite, and exactly 0 shows deadSprite. A negative value other than
            // -1 matches no branch and leaves the sprite as it was.
            if (hpPercent > 0.75f)
            {
                playerHpImage.sprite = _75HpSprite;
            }
            else if (hpPercent > 0.5f && hpPercent <= 0.75f)
            {
                playerHpImage.sprite = _50HpSprite;
            }
            else if (hpPercent > 0.25f && hpPercent <= 0.5f)
            {
                playerHpImage.sprite = _25HpSprite;
            }
            else if (hpPercent > 0f && hpPercent <= 0.25f)
            {
                playerHpImage.sprite = _0HpSprite;
            }
            else if (hpPercent == 0f)
            {
                playerHpImage.sprite = deadSprite;
            }
        }

        if (energyPercent != -1f)
        {
            // Values reach the shader unclamped.
            energyImage.material.SetFloat(shpropPercent, energyPercent);
        }
        if (bodyFluidPercent != -1f)
        {
            bodyFluidImage.material.SetFloat(shpropPercent, bodyFluidPercent);
        }
    }

    public void UpdateWeaponPanel(GunSO selectedGun = null, MedicineSO selectedMedicine = null, ThrowingSO selectedThrowing = null)
    {
        if (selectedGun)
        {
            // The gun's own inventory count is read as the rounds in the clip, and the bullet
            // item's count includes them. So 12 in the gun and 42 bullets shows 12 and 30.
            int clipBulletCount = inventory.GetCount(selectedGun);
            int leftBulletCount = inventory.GetCount(selectedGun.bulletSO) - clipBulletCount;
            clipBulletCountText.SetText(clipBulletCount.ToString());
            leftBulletCountText.SetText(leftBulletCount.ToString());
        }


        // Unity's object truth test, so a null or destroyed asset skips this part.
        if (selectedMedicine)
        {
            medicineCountText.SetText(inventory.GetCount(selectedMedicine).ToString());
        }
    }

    public void UpdateWeaponMarkEnable()
    {
        // All three marks are hidden first, then one is shown for each weapon level found in
        // gunSlots, so two guns of the same level light a single mark.
        var specialMarkCanvasGroup = specialWeaponMark.GetComponent<CanvasGroup>();
        specialMarkCanvasGroup.alpha = 0;

        var secondaryCanvasGroup = secondaryWeaponMark.GetComponent<CanvasGroup>();
        secondaryCanvasGroup.alpha = 0;

        var mainCanvasGroup = mainWeaponMark.GetComponent<CanvasGroup>();
        mainCanvasGroup.alpha = 0;

        foreach (var gun in inventory.gunSlots)
        {
            // Empty slots are skipped.
            if (!gun) continue;

            switch (gun.weaponLevel)
            {
                case WeaponLevel.Seconary:
                    secondaryCanvasGroup.alpha = 1;
                    break;
                case WeaponLevel.Main:
                    mainCanvasGroup.alpha = 1;
                    break;
                case WeaponLevel.Special:
                    specialMarkCanvasGroup.alpha = 1;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// update specific weapon mark
    /// </summary>
    public void UpdateWeaponMark(GunSO equip, GunSO prev = null, bool immdiately = false)
    {
        // Matches the coroutine's default offset of 20, so the immediate path and the animated
        // path move marks by the same distance.
        float offset = 20f;

        if (prev)
        {
            
            // The previously equipped gun's mark drops before the new one rises; when animated,
            // both coroutines start in the same frame.
            var rectTransform = GetTargetRectTransform(prev);
            if (immdiately)
            {
                // The immediate path moves the mark relative to where it is now and does not touch
                // markRestPositions.
                rectTransform.anchoredPosition += Vector2.down * offset;
            }
            else
            {
                StartCoroutine(CoUpdateWeaponMark(rectTransform, false));
            }    
        }

        {
            // Runs whether or not prev was given.
            var rectTransform = GetTargetRectTransform(equip);
            if (immdiately)
            {
                rectTransform.anchoredPosition += Vector2.up * offset;
            }
            else
            {
                StartCoroutine(CoUpdateWeaponMark(rectTransform));
            }
        }
    }


    private IEnumerator CoUpdateWeaponMark(RectTransform rectTransform, bool showUp = true, float offset = 20f)
    {
        // Starts from the current position, so a move that was interrupted continues from where it
        // stopped.
        var start = rectTransform.anchoredPosition;
        // a mark rests down and shows up by offset, wherever a running animation has left it
        markRestPositions.TryAdd(rectTransform, showUp ? start : start - Vector2.up * offset);
        // TryAdd keeps only the first rest value, so a mark first seen hiding at (0, 20) stores a
        // rest position of (0, 0). Hiding ends at the rest position, and showing ends at rest plus
        // 20 up, such as (0, 20).
        var end = markRestPositions[rectTransform] + (showUp ? Vector2.up * offset : Vector2.zero);

        float t = 0;
        while (t < 1)
        {
            // Dividing by 0.4 makes the move last about 0.4 seconds, and the clamp puts the last
            // frame exactly at the end position.
            t += Time.deltaTime / 0.4f;
            t = Mathf.Clamp01(t);
            rectTransform.anchoredPosition = Vector2.Lerp(start, end, Easing.CubicEasingOut(t));
            yield return null;
        }
    }

    private RectTransform GetTargetRectTransform(GunSO gunSO)
    {
        // Any weapon level not listed falls back to the secondary mark.
        switch (gunSO.weaponLevel)
        {
            case WeaponLevel.Main:
                return mainWeaponMark;
            case WeaponLevel.Seconary:
                return secondaryWeaponMark;
            case WeaponLevel.Special:
                return specialWeaponMark;
            default:
                break;
        }

        return secondaryWeaponMark;
    }

    public void Hide()
    {
        // Same effect as SetActiveUI(false).
        canvas.gameObject.SetActive(false);
    }
}
