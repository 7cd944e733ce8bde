/*
 * Root save record that gathers event statuses, coins, owned items, blog lists, action timestamps,
 * NPC cards, home-decoration objects and laptop states. The constructor sizes lastActionTimes to
 * TimeActionIdx.MaxTimeActionCount. InitSaveData then prepares a new game by creating the event
 * list full of -1 and setting every action time to DateTime.MinValue.
 */
using System;
using UnityEngine;
using InventoryRelated;
using BlogRelated;
using DlgRelated;
using CustomDecorationRelated;

namespace SaveLoadRelated {
    [System.Serializable]
    public class GameSaveData
    {
        /// <summary>
        /// Created by InitSaveData with length eventLength, and every entry starts at -1.
        /// </summary>
        public int[] eventStatusList;
        public int playerCoin;
        public SaveItemElement[] ownedItemElemList;
        public SaveBlogElem[] activatedBlogList;
        public SaveBlogElem[] preActivatedBlogList;
        public DateTime[] lastActionTimes;
        public String versionIndex;
        public NpcStateCardV2[] npcStateCardList;

        // the two are for saving home-deco states
        public ObjMovableForGameSave[] totalMovObjList;
        public ObjMovableForGameSave tuanLaptop;
        // A park for states for 2020-08-07 laptop animations
        public int[] staticSurfPaperStates;

        public int[] itemsConsumedAtCurAnimPeriod;

        public GameSaveData()
        {
            // The array must exist here because InitActionTime only writes into it and never
            // allocates it.
            this.lastActionTimes = new DateTime[TimeActionIdx.MaxTimeActionCount];
        }

        public void InitSaveData(int eventLength)
        {
            this.CreateEventList(eventLength);
            InitActionTime();
        }

        private void InitActionTime()
        {
            for (int i = 0; i < TimeActionIdx.MaxTimeActionCount; i++)
            {
                // Setting the value explicitly also clears earlier times if InitSaveData runs
                // again on a used instance.
                this.lastActionTimes[i] = DateTime.MinValue;
            }
        }

        private void CreateEventList(int list_length)
        {
            eventStatusList = new int[list_length];

            for (int i = 0; i < list_length; i++)
            {
                eventStatusList[i] = -1;
            }
        }
    }
}
