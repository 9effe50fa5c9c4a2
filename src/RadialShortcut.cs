/*
 * Runs a radial quick-item menu for the catch screen. Awake builds one hidden button per known
 * item id, each wrapped by a ShortcutItem subclass chosen from the item type; the open button
 * calls RefreshList, which shows only items usable now and in stock, and RefreshLayout then
 * spreads them on the arc. Dragging turns the arc through ComputeRotate within limits
 * RefreshLayout sets, and a click both starts the close animation and runs that item's action.
 */
using System.Collections.Generic;
using Obsanex.JsonContracts;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zallevex.Repository;

public class RadialShortcut : MonoBehaviour
{
    [SerializeField] RadialLayout layout;
    [SerializeField] GameObject itemPrefab;
    [SerializeField] GameObject list;
    [SerializeField] GameObject openButton;
    List<ShortcutItem> itemList;
    [SerializeField] Animator animator;
    [SerializeField] CanvasGroup canvasGroup;
    public float itemAngle = 36;

    /// <summary>
    /// Start angle per visible item count, indexed by count minus one.
    /// </summary>
    public static readonly float[] startAngle = { 450, 432, 414, 396, 378, 360, 342, 324, 306, 288 };
    public static readonly int[] ItemIds = {
        // 投球
        11, 12, 13, 14,
        // 回復
        30, 29, 28,
        // 強敵
        27,
        // 交配
        35,
        };

    void Awake()
    {
        itemList = new List<ShortcutItem>();
        itemPrefab.hideFlags = HideFlags.HideInHierarchy;

        // Empties the list so it holds only buttons this script attaches.
        list.transform.DetachChildren();
        foreach (var itemId in ItemIds)
        {
            var item = GameRepo.ItemFactory.GetItemById(itemId);

            if (item == null)
            {
                // Ids the repository does not know get no button.
                continue;
            }

            GameObject shortcutObj =
                Instantiate(itemPrefab);
            shortcutObj.hideFlags = HideFlags.HideInHierarchy;
            // This close handler is added before GameItem.Create adds the item's own OnClicked on
            // the first Button under the item, so a click first disables the button and plays the
            // close animation, then runs the item action.
            shortcutObj.GetComponentInChildren<Button>().onClick.AddListener(OnClickedItem);
            shortcutObj.SetActive(false);

            itemList.Add(GameItem.Create(item, shortcutObj));
        }

        var button = openButton.GetComponentInChildren<Button>();
        // The open button rebuilds the list on every press.
        button.onClick.AddListener(RefreshList);
    }

    void OnEnable()
    {
        if (itemList == null)
        {
            return;
        }

        CheckOpen();
    }

    public void CheckOpen()
    {
        // 有可用道具，顯示打開按鈕
        foreach (var item in itemList)
        {
            // Uses the same test as RefreshList, so the open button appears only when opening
            // would show at least one item.
            if (item.CanShow() && item.GetItemCount() > 0)
            {
                openButton.SetActive(true);
                return;
            }
        }

        // 否則就關了
        openButton.SetActive(false);
    }

    void OnClickedItem()
    {
        // The clicked button is taken from the event system's current selection.
        var button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        // Made non-interactable so further taps during the close animation do not fire it again.
        button.interactable = false;

        animator.Play("HotkeyButtonClose");
    }

    /// <summary>
    /// 立即關閉列表
    /// </summary>
    public void CloseImmediately()
    {
        // The animator is switched off first so it does not overwrite the radius and alpha set
        // next.
        animator.enabled = false;

        layout.fDistance = 0;
        canvasGroup.alpha = 0;

        list.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 重新整理列表
    /// </summary>
    public void RefreshList()
    {
        // After CloseImmediately the animator is off; Rebind resets it to its default state before
        // the menu is shown again.
        if (!animator.enabled)
        {
            animator.enabled = true;
            animator.Rebind();
        }

        // Buttons are reattached in ItemIds order, which becomes their order on the arc.
        list.transform.DetachChildren();
        foreach (var item in itemList)
        {
            if (item.CanShow() && item.GetItemCount() > 0)
            {
                item.RefreshItemCount();
                item.gameObject.GetComponentInChildren<Button>().interactable = true;
                item.gameObject.hideFlags = HideFlags.None;
                item.gameObject.transform.SetParent(list.transform, false);
                item.gameObject.SetActive(true);
            }
            else
            {
                item.gameObject.hideFlags = HideFlags.HideInHierarchy;
                item.gameObject.SetActive(false);
            }
        }

        if (list.transform.childCount > 0)
        {
            openButton.SetActive(true);
            RefreshLayout();
        }
        else
        {
            // With nothing to show, the list's parent is hidden rather than opened empty.
            list.transform.parent.gameObject.SetActive(false);
        }
    }

    void RefreshLayout()
    {
        var childCount = list.transform.childCount;
        if (childCount == 0)
        {
            return;
        }

        layout.MinAngle = 0;
        // Each item takes itemAngle degrees, e.g. 3 items at 36 give a MaxAngle of 108.
        layout.MaxAngle = itemAngle * childCount;

        // For more items than the table holds, StartAngle keeps its current value.
        if (childCount <= startAngle.Length)
        {
            layout.StartAngle = startAngle[childCount - 1];
        }

        // Example with 3 items: StartAngle 414, half spread (3-1)/2*36 = 36, so rotation is
        // limited to 378..450.
        var halfSpread = ((childCount - 1) / 2f) * itemAngle;
        minAngle = layout.StartAngle - halfSpread;
        maxAngle = layout.StartAngle + halfSpread;
    }

    float minAngle;
    float maxAngle;

    /// <summary>
    /// 處理按鈕輪換
    /// </summary>
    public void ComputeRotate(float distance)
    {
        // With four or fewer items the arc does not rotate.
        if (list.transform.childCount <= 4)
        {
            return;
        }

        // 計算總旋轉弧度
        float circumference = layout.fDistance * 2 * Mathf.PI;
        // 根據旋轉距離，計算旋轉角度
        float rotate = (360 * -distance) / circumference;
        // A drag of one full circumference turns 360 degrees; e.g. radius 100 gives about 628.3,
        // so a 62.83 px drag to the right turns the arc by -36 degrees.
        var angleNow = layout.StartAngle + rotate;
        // Clamping keeps the start angle inside the range set by the last RefreshLayout.
        angleNow = Mathf.Clamp(angleNow, minAngle, maxAngle);
        layout.StartAngle = angleNow;
    }

    /// <summary>
    /// Base wrapper added to each shortcut button; subclasses override icon, count, visibility and
    /// click behaviour, and Init binds the RadialShortcutItem view and the click listener.
    /// </summary>
    public class ShortcutItem : MonoBehaviour
    {
        protected RadialShortcutItem uiItem;

        public virtual Sprite GetIcon()
        {
            return null;
        }

        public virtual int GetItemCount()
        {
            return 0;
        }

        public virtual string GetItemCountString()
        {
            return GetItemCount().ToString();
        }

        protected virtual bool ShowItemCount()
        {
            return true;
        }

        /// <summary>
        /// RefreshItemCount relies on uiItem, so it works only after Init.
        /// </summary>
        protected virtual void Init()
        {
            uiItem = GetComponent<RadialShortcutItem>();
            var icon = GetIcon();
            if (icon != null)
            {
                uiItem.itemIcon.sprite = icon;
            }

            uiItem.GetComponentInChildren<Button>().onClick.AddListener(OnClicked);
        }

        public virtual void RefreshItemCount()
        {
            uiItem.countText.text = GetItemCountString();
        }

        protected virtual void OnClicked()
        {
        }

        public virtual bool CanShow()
        {
            return true;
        }
    }

    /// <summary>
    /// 遊戲道具通用型
    /// </summary>
    public class GameItem : ShortcutItem
    {
        ItemJson itemJson;

        public int itemID
        {
            get { return itemJson == null ? -1 : itemJson.itemid; }
        }

        /// <summary>
        /// Without an item repository a plain GameItem with no data is made, whose itemID is -1;
        /// otherwise the component class is picked from the item type.
        /// </summary>
        public static GameItem Create(ItemJson itemJson, GameObject listItem)
        {
            GameItem item = null;

            if (GameRepo.ItemFactory == null)
            {
                item = listItem.AddComponent<GameItem>();
            }
            else
            {
                switch (itemJson.itemtype)
                {
                    case Zallevex.Common.ItemType.Ball:
                        item = listItem.AddComponent<Ball>();
                        break;

                    case Zallevex.Common.ItemType.MakeLove:
                        item = listItem.AddComponent<MakeLove>();
                        break;

                    case Zallevex.Common.ItemType.Potion:
                        item = listItem.AddComponent<Potion>();
                        break;
                }

                item.itemJson = itemJson;
            }

            item.Init();
            return item;
        }

        public override Sprite GetIcon()
        {
            return ClientUtils.LoadItemIcon(itemID);
        }

        public override int GetItemCount()
        {

            if (GameInfo.gPlayerInfo == null)
            {
                // With no player info loaded the count is 99, so items still show.
                return 99;
            }

            return GameInfo.gPlayerInfo.GetItemCount(itemID);
        }
    }

    public class Ball : GameItem
    {
        public override bool CanShow()
        {
            // 強敵戰不能用這隻球
            if (CatchCore.instance.fightboss && (itemID == 30))
            {
                return false;
            }

            // 當前球不能使用
            return !(itemID == CatchCore.instance.bulletItemID);
        }

        /// <summary>
        /// Passes this ball's id and current count to the launcher.
        /// </summary>
        protected override void OnClicked()
        {
            CatchCore.instance.SetLauncherBullet(itemID, GetItemCount());
        }

        public override string GetItemCountString()
        {
            // During a boss fight this ball shows an infinity sign instead of its count.
            if (itemID == Bullet.MISSILE_ITEM_ID && CatchCore.instance.fightboss)
            {
                return "∞";
            }

            return base.GetItemCountString();
        }
    }

    public class MakeLove : GameItem
    {
        public override bool CanShow()
        {
            // 強敵戰或處於情人網狀態
            return !CatchCore.instance.fightboss && !CatchCore.instance.HasBuff();
        }

        protected override void OnClicked()
        {
            // The window is opened before its GameObject is looked up, then given this item's
            // inventory entry and set up for use during a catch.
            UIManager.OpenWindow(WindowTypes.UseItem, null);
            GameObject _window_gameobject =
                UIManager.GetWindowGameObject(WindowTypes.UseItem);
            UI_UseItem _window = _window_gameobject.GetComponent<UI_UseItem>();
            _window.InitUseItem(GameRepo.ItemFactory.GetInventoryItem(itemID));
            _window.InitUseItemCatch();
        }
    }

    public class Potion : GameItem
    {
        public override bool CanShow()
        {
            // Potions show only in a boss fight; the null check keeps them hidden when no catch
            // session exists.
            return CatchCore.instance != null && CatchCore.instance.fightboss;
        }

        protected override void OnClicked()
        {
            // Healing is delegated to CatchCore with this potion's id.
            CatchCore.instance.PlayerHealHero(itemID);
        }
    }
}
