/*
 * An asset that maps each bed item to its default pillow, quilt and flag items. Both public
 * lookups find a bed's row with FindTableNode, which scans the rows in order, matches on ItemID,
 * returns the first match, and logs an error when no row matches. Fields that are left empty in a
 * row are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InventoryRelated
{
	[CreateAssetMenu(fileName = "NewBeddingTable", menuName = "Inventory/New Bedding Table")]
	public class ScrObjBeddingTable : ScriptableObject
	{
		[System.Serializable]
		public class BeddingTableNode
		{
			public Item Bed;
			public Item Pillow;
			public Item Quilt;
			public Item Flag;
		}

		[SerializeField]
		private BeddingTableNode[] myTableNodes;

		/// <summary>
		/// Any id not found stays -1. A bed with no row gives -1 for all three, and a row with only
		/// a Pillow sets just pillow_item_id. A non-bed item logs an error and returns all -1.
		/// </summary>
		public void GetDefaultBeddingItemIdsFromBedItem(Item bed_item, out int pillow_item_id, out int quilt_item_id, out int flag_item_id)
		{
			pillow_item_id = -1;
			quilt_item_id = -1;
			flag_item_id = -1;
			if (!bed_item.IsBed)
			{
				Debug.LogError("item " + bed_item.name + " is not a bed item (trying to get pillow)");
				return;
			}
			BeddingTableNode beddingTableNode = FindTableNode(bed_item);
			if (beddingTableNode != null)
			{
				if (beddingTableNode.Pillow != null)
				{
					pillow_item_id = beddingTableNode.Pillow.ItemID;
				}
				if (beddingTableNode.Quilt != null)
				{
					quilt_item_id = beddingTableNode.Quilt.ItemID;
				}
				if (beddingTableNode.Flag != null)
				{
					flag_item_id = beddingTableNode.Flag.ItemID;
				}
			}
		}

		/// <summary>
		/// The output lists only hold the entries that are present, so their indices do not line up
		/// with bed_list. A pillow shared by two beds is added twice. Unlike the single-bed lookup,
		/// IsBed is not checked here.
		/// </summary>
		public void GetBeddingOptionsFromBedList(List<Item> bed_list, out List<Item> pillow_list, out List<Item> quilt_list, out List<Item> flag_list)
		{
			pillow_list = new List<Item>();
			quilt_list = new List<Item>();
			flag_list = new List<Item>();
			for (int i = 0; i < bed_list.Count; i++)
			{
				BeddingTableNode beddingTableNode = FindTableNode(bed_list[i]);
				if (beddingTableNode != null)
				{
					if (beddingTableNode.Pillow != null)
					{
						pillow_list.Add(beddingTableNode.Pillow);
					}
					if (beddingTableNode.Quilt != null)
					{
						quilt_list.Add(beddingTableNode.Quilt);
					}
					if (beddingTableNode.Flag != null)
					{
						flag_list.Add(beddingTableNode.Flag);
					}
				}
			}
			Debug.Log("bed count:" + bed_list.Count + ", pillow count:" + pillow_list.Count + ", quilt count:" + quilt_list.Count + ", flag count:" + flag_list.Count);
		}

		private BeddingTableNode FindTableNode(Item bed_item)
		{
			foreach (BeddingTableNode beddingTableNode in myTableNodes)
			{
				// The first row with a matching ItemID wins, so a duplicate bed row further down
				// is never used.
				if (beddingTableNode.Bed.ItemID == bed_item.ItemID)
				{
					return beddingTableNode;
				}
			}
			Debug.LogError("cannot find bed-item " + bed_item.name + " in bedding-table.");
			return null;
		}
	}
}
