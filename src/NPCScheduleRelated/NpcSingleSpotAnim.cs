using UnityEngine;

namespace NPCScheduleRelated{
    [System.Serializable]
    public class NpcSingleSpotAnim{
        public int SpotId;
        public Vector2Int[] StartEndTimes; // e.g., 7am-2pm, and 1pm-5pm; if no such times, just put a [0] size
        public int[] AnimList; // put each anim state char as an element, e.g., [0] = 11, [1] = 21, ...
        public float BiasZ;
        public int SortingOrder = 600; // hard-coded preset
        public int FurniturePurchasedIdx = -1; // describe which furniture can bring this spot into life which originally is _un-instantiated_, so -1 means no compulsive requirement
        public int ItemIdRequired = -1;

        public bool CheckIfIamAvailable(int cur_hour){
            if(!CheckIfTimeRequirementIsMet(cur_hour)){ return false; } // if time requirement is not met
            // -1 skips the item check. Otherwise the player must hold at least one of that item.
            if(ItemIdRequired != -1 && !(PlayerDataManager.Instance.GetTheCountsOfCertainItem(ItemIdRequired) > 0)){ return false; } // if necessary item doesn't prepare yet

            return true;
            
        }

        public int RandomOneAnimIndex(){
            // The integer Range excludes the upper bound, giving 0..Length-1, so AnimList must not
            // be empty.
            return Random.Range(0, AnimList.Length);
        }

        private bool CheckIfTimeRequirementIsMet(int cur_hour){
            // An empty array places no time limit, so every hour qualifies.
            if(StartEndTimes.Length == 0){ return true; }

            foreach(var item in StartEndTimes){
                // Both ends are inclusive: (7,14) accepts hours 7 through 14. Any one matching
                // range is enough.
                if(cur_hour >= item.x && cur_hour <= item.y ){
                    return true;
                }
            }

            return false;
        }
    }
}
