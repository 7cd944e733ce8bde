/*
 * Asset table listing which carry grid types each carrier type accepts, queried through
 * CheckIfCanBeCarried.
 */
using UnityEngine;

namespace CustomDecorationRelated
{
    [CreateAssetMenu(fileName = "New CanCarryTable", menuName = "Inventory/New CanCarryTable")]
    public class ScrObjCanCarryTable : ScriptableObject
    {

        [System.Serializable]
        public class CanCarryNode
        {
            public CarryGridType myType;
            public CarryGridType[] canCarryTypeList;

            public bool CheckIfIcanCarry(CarryGridType test_type)
            {
                foreach (var carry_type in canCarryTypeList)
                {
                    if (carry_type == test_type)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        [SerializeField]
        private CanCarryNode[] totalCanCarryNodeList;


        /// <summary>
        /// Rules apply in order. An Up_Tile_Earth carrier accepts anything.
        /// Down_General_OnlyOnGround is refused by every other carrier except Up_Tile_Indoor.
        /// Otherwise, any node whose myType equals the carrier and that lists test_type allows it.
        /// So OnlyOnGround on Up_Tile_Indoor still needs the Indoor node to list it, and a carrier
        /// with no node refuses everything.
        /// </summary>
        public bool CheckIfCanBeCarried(CarryGridType test_type, CarryGridType carrier_type)
        {
            if(carrier_type == CarryGridType.Up_Tile_Earth)
            {
                //tile carry everything
                return true;
            }

            // bottom type other than OnlyOnGround / Up_Tile_Indoor that have a default down ST

            if (test_type == CarryGridType.Down_General_OnlyOnGround)
            {
                if(carrier_type != CarryGridType.Up_Tile_Indoor)
                {
                    return false;
                }
            }


            foreach(var node in totalCanCarryNodeList)
            {
                if(node.myType == carrier_type)
                {
                    if(node.CheckIfIcanCarry(test_type))
                    {
                        return true;
                    }
                }
            }

            return false;
        }



    }
}
