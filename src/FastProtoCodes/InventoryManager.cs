/*
 * Keeps a single active component that clears its slot grid whenever it is enabled, destroying
 * each child of slotGrid and emptying the slots list. ResetItem is static and works through the
 * stored instance, so it needs Awake to have run on the first component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FastProtoCodes
{
    public class InventoryManager : MonoBehaviour
    {
        //这个脚本附在canvas上，用于管理canvas底下的各个UI组件

        private static InventoryManager instance;

        public GameObject slotGrid; //Slot Grid
        public GameObject emptySlot;
        public List<GameObject> slots = new List<GameObject>();    //slots scriptobjects，每一项一个item，即一个物品种类，也是刚好滚动条里面一个slot的元素

        /// <summary>
        /// A second component removes only itself (Destroy(this)), not its GameObject, and the
        /// first stays as instance.
        /// </summary>
        private void Awake()
        {
            if (instance != null)
            {
                Destroy(this); 
                return;
            }
            instance = this;            //访问私有变量            
        }

        private void OnEnable()
        {
            //切换窗口后重绘             
            ResetItem();
        }

        /// <script>
        /// 将instance的子物品都摧毁，并且复位slots数组。
        /// </script>
        public static void ResetItem()
        {
            // Destroy is deferred to the end of the frame, so childCount does not shrink during
            // the loop and every child is reached; the children remain visible until then.
            for (int i = 0; i < instance.slotGrid.transform.childCount; i++)
            {
                Destroy(instance.slotGrid.transform.GetChild(i).gameObject);
            }

            instance.slots.Clear();
        }
    }
}
