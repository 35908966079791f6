/*
 * Draws a UI image at the mouse in place of the hidden system cursor, swapping sprites for aiming.
 * While enabled it follows GameUI events: opening UI hides the image and shows the real cursor,
 * closing reverses it, and the cursor stays confined.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crosshair : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;

    [SerializeField]
    private Canvas canvas;

    [SerializeField]
    private Sprite normalCrosshair;

    [SerializeField]
    private Sprite aimingCrosshair;

    [SerializeField] private Image image;

    private void Awake()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Confined;
        UpdateSprite(false);
    }

    private void OnEnable()
    {
        GameUI.onOpen += Hide;
        GameUI.onClose += Show;
    }

    private void OnDisable()
    {
        GameUI.onOpen -= Hide;
        GameUI.onClose -= Show;
    }

	private void Update()
	{
        // Mouse position is in screen pixels; dividing by the canvas scale gives canvas units, so
        // pixel 800 at scale 2 becomes 400.
        rectTransform.anchoredPosition = Input.mousePosition / canvas.scaleFactor;
	}

	public void UpdateSprite(bool aiming)
    {
        if (aiming)
        {
            image.sprite = aimingCrosshair;
        }
        else
        {
            image.sprite = normalCrosshair;
        }
    }

    public void Hide()
    {
        image.enabled = false;
        Cursor.visible = true;
    }

    public void Show()
    {
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
        image.enabled = true;
    }
}
