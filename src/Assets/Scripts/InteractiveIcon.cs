/*
 * Shows a sprite that fades toward a visibility flag and swaps between an enabled and a disabled
 * sprite. SetShow only records the wanted visibility, and Update calls Draw every frame to move
 * the alpha toward it. Trigger and SetEnable both reset alpha to zero before swapping, so while
 * show is true the new sprite fades in from transparent.
 */
using UnityEngine;

public class InteractiveIcon : MonoBehaviour
{
    [SerializeField] private SpriteRenderer visualRnder;
    [SerializeField] private Sprite enableSprite;
    [SerializeField] private Sprite disableSprite;
    private bool show;

    public void Trigger(bool enable)
    {
        visualRnder.SetAlpha(0); 
        if (enable)
        {
            visualRnder.sprite = enableSprite;
            return ;
        }
        visualRnder.sprite = disableSprite;
    }

    public void SetShow(bool show)
    {
        this.show = show;
    }

    public void SetEnable(bool enable)
    {
        visualRnder.SetAlpha(0); 
        if (enable)
        {
            visualRnder.sprite = enableSprite;
            return ;
        }
        visualRnder.sprite = disableSprite;
    }

    public void Draw()
    {
        float target = show ? 1 : 0;
        if (target == visualRnder.color.a) { return; }
        float speed = target > 0.5f ?
            Values.InteractiveIconFadeOutSpeed : Values.InteractiveIconFadeInSpeed;
        // MoveTowards never overshoots, so alpha lands exactly on 0 or 1 and the check above then
        // stops further work.
        float alpha = Mathf.MoveTowards(visualRnder.color.a, target, speed * Time.deltaTime);
        visualRnder.SetAlpha(alpha);
    }

    private void Update()
    {
        Draw();
    }
}
