/*
 * Shows a dragged item's sprite in this slot. Hovering during a drag previews the sprite dimmed,
 * leaving restores the last dropped sprite or hides the icon, and dropping commits the sprite.
 * nowSprite holds the committed sprite between these events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DropObject : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image iconImage;
    private Sprite nowSprite;

    // 初期化処理
    void Start()
    {
      nowSprite = null;
    }
  
    // DragObject
    public void OnPointerEnter(PointerEventData pointerEventData)
    {
      if (pointerEventData.pointerDrag == null)
      {
        return;
      }
      else
      {
        Image _image = pointerEventData.pointerDrag.GetComponent<Image> ();
        iconImage.sprite = _image.sprite;
        // Scales all four channels, alpha included, to 0.6 for a translucent preview.
        iconImage.color = Vector4.one * 0.6f;
      }
    }

    public void OnPointerExit(PointerEventData pointerEventData)
    {
      if (pointerEventData.pointerDrag == null)
      {
        return;
      }
      else
      {
        iconImage.sprite = nowSprite;
        if(nowSprite == null){
          // A zero colour, alpha included, hides the icon while the slot holds nothing.
          iconImage.color = Vector4.zero;
        }
        else{
          iconImage.color = Vector4.one;
        }
      }
    }

    public void OnDrop(PointerEventData pointerEventData)
    {
        Image _image = pointerEventData.pointerDrag.GetComponent<Image>();
        iconImage.sprite = _image.sprite;
        nowSprite = _image.sprite;
        iconImage.color = Vector4.one;
    }
}
