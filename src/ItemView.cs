using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Inventory slot view: shows the item's sprite, half transparent for a ghost item, and discards
/// the item when clicked.
/// </summary>
public class ItemView : MonoBehaviour
{
    private Item _currentItem = null;
    public Image cancelMark;
    private GameObject _itemObject = null;
    private bool _isGhost = false;
    private Button _button = null;
    private bool _removing = false;

    void Start()
    {
        // A Button is added at runtime when the prefab has none, so every slot can be clicked to
        // discard.
        _button = GetComponent<Button>();
        if (_button == null)
        {
            _button = gameObject.AddComponent<Button>();
        }

        _button.onClick.AddListener(RemoveInventoryItem);

        cancelMark.enabled = false;
    }

    public void RemoveInventoryItem()
    {
        // Ghost items are only previews and can't be discarded.
        if (!_isGhost && !_removing)
        {
            StartCoroutine(RemoveItem());
        } 
    }

    /// <summary>
    /// Passing no item empties the slot; the sprite object is built once and then reused by later
    /// calls.
    /// </summary>
    public void Refresh(Item it = null, bool ghost = false)
    {
        _currentItem = it;
        _isGhost = ghost;
        
        // Remove the item image if the slot is empty
        if (_currentItem == null)
        {
            if (_itemObject != null)
            {
                Destroy(_itemObject);
                _itemObject = null;
            }
            return;
        }

        // If the inventory has a item get the spirte from the item
        Sprite s = _currentItem.GetInventorySprite();

        // If no item object is present - Create a new sprite object
        if (_itemObject == null)
        {
            // The new object needs a RectTransform so it can stretch inside the slot's UI rect.
            _itemObject = new GameObject(s.name, typeof(RectTransform), typeof(Image));

            // Align it in our sprite zone
            RectTransform rect = _itemObject.GetComponent<RectTransform>();
            // worldPositionStays false keeps the layout local to the slot; the anchors and offsets
            // below make it fill the parent exactly.
            rect.SetParent(this.transform, false);
            rect.anchorMax = Vector2.one;
            rect.anchorMin = Vector2.zero;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }

        // Set new sprite
        Image img = _itemObject.GetComponent<Image>();
        img.sprite = s;

        Color c = img.color;
        // Only alpha changes, so any tint set on the Image is kept: 0.5 for ghost, 1 otherwise.
        img.color = new Color(c.r, c.g, c.b, ghost ? 0.5f : 1f);
    }

    void DoPulse(GameObject go, float time)
    {
        Hashtable anim = new Hashtable();
        anim.Add("amount", new Vector3(1.5f, 1.5f, 0f));
        anim.Add("time", time);
        iTween.PunchScale(go, anim);
    }

    IEnumerator RemoveItem()
    {
        // While the tutorial blocks input, the discard is refused and the tutorial is told about
        // the attempt instead.
        if (M.IN.TutorialBlockActive == false)
        {
            _removing = true;
            Item item = _currentItem;
            float _delayTime = 0.75f;

            // Animate the ugly image <3
            cancelMark.transform.SetAsLastSibling();
            cancelMark.enabled = true;
            DoPulse(cancelMark.gameObject, _delayTime);
        
            // The item is removed only after the pulse has finished, so the mark stays visible for
            // the whole 0.75 s.
            yield return new WaitForSeconds(_delayTime);

            cancelMark.enabled = false;

            // The item is taken before the wait, so a Refresh during that time doesn't change
            // which item is removed.
            M.LM.operatives[0].RemoveInventoryItem(item);
            M.EM.OnItemWasted(item);
            _removing = false;
        }

        else
        {
            M.IN.OnDeleteItemAttempt();
        }
    }

    public void Clear()
    {
        cancelMark.enabled = false;
    }

    void OnDisable()
    {
        _removing = false;
        cancelMark.enabled = false;
    }
}
